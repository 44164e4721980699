using System.Data;

namespace Zenteto.CommonModelLibrary.Dapper
{
    /// <summary>
    /// The <see cref="IDataReader"/> returned by <see cref="CommandWrapper.ExecuteReader"/>.
    /// </summary>
    public interface IWrappedDataReader : IDataReader, IDataRecord
    {
        /// <summary>
        /// The <see cref="System.Data.IDataReader" /> returned by <see cref="System.Data.Common.DbCommand.ExecuteReader()"/> or
        /// <see cref="System.Data.Common.DbCommand.ExecuteReaderAsync()"/>.
        /// </summary>
        IDataReader Reader { get; }
        /// <summary>
        /// The <see cref="System.Data.IDbCommand"/> used to create the execute the query resulting in this <see cref="IDataReader"/>.
        /// </summary>
        IDbCommand Command { get; }
    }
}
