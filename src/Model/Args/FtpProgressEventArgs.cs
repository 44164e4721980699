
/*
 * Carries FTP transfer progress: the value goes to ProgressEventArgs, with a transfer speed fixed
 * at construction.
 */
namespace Zenteto.CommonModelLibrary.Model.Args
{   
    public class FtpProgressEventArgs : ProgressEventArgs
    {
        #region attributes
        public readonly double TransferSpeed;
        #endregion attributes

        #region constructors
        public FtpProgressEventArgs(double transferSpeed, double value)
            : base(value)
        {
            this.TransferSpeed = transferSpeed;
        }
        #endregion constructors


    }
}
