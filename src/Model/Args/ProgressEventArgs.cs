
/*
 * Progress notification whose single double value is held by the GenericEventArgs base.
 */
namespace Zenteto.CommonModelLibrary.Model.Args
{   
    public class ProgressEventArgs : GenericEventArgs<double>
    {
        #region constructors
        public ProgressEventArgs( double v )
            : base(v)
        {
        }

        
        #endregion constructors
    }
}
