/*
 * Adapts SQL insert text to a particular database. Insert and InsertAsync take the connection,
 * transaction, timeout, table name, prepared column and parameter lists, key properties and
 * entity, and return an int, while the two Append methods write column names into a StringBuilder.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// 数据库插入语句适配接口
/// </summary>
public interface ISqlAdapter
{
    Task<int> InsertAsync(IDbConnection connection, IDbTransaction transaction, int? commandTimeout, string tableName, string columnList, string parameterList, IEnumerable<PropertyInfo> keyProperties, object entityToInsert);

    int Insert(IDbConnection connection, IDbTransaction transaction, int? commandTimeout, string tableName, string columnList, string parameterList, IEnumerable<PropertyInfo> keyProperties, object entityToInsert);

    void AppendColumnName(StringBuilder sb, string columnName);

    void AppendColumnNameEqualsValue(StringBuilder sb, string columnName);
}
