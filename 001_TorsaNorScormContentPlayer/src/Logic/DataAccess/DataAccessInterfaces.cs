/*
 * Declares the data-access contracts. These cover parameter lists for stored procedures, query
 * rewriting, turning sequences off and on for a table, and a key-addressed streaming file store.
 * They also cover object stores with expiry, batch and locking variants, schema objects, a helper
 * that reads schema definitions from XML, a DDL generator and a tenant repository. The DDL
 * generator's methods all return DdlStatements values and take no connection or data helper; they
 * work from names and schema info objects alone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Npgsql;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts.Sequences;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// An interface defining the behavior of an multi-parameter storable
    /// object wich can be passed to stored procedures
    /// </summary>
    public interface IMultiParameter
    {
        /// <summary>
        /// Gets a List of SPParams from the object
        /// to be passed to a stored procedure.
        /// </summary>
        /// <returns>A List of SPParams for the object</returns>
        IList<SPParam> GetAsParamList();
    }

    /// <summary>
    /// Maps one query text to another; callers get only the returned string, so an implementation
    /// that changes nothing must return its input.
    /// </summary>
    public interface IQueryModifier
    {
        string ModifyQuery(string query);
    }
}

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts.Sequences
{
    /// <summary>
    /// Declared in the DataHelp upsert namespace but takes the logic layer's DataHelperFactory,
    /// which is why the parameter type is qualified as Logic.DataAccess; both calls take the same
    /// factory and table name.
    /// </summary>
    public interface ISequenceUtility
    {
        void DisableSequences(Logic.DataAccess.DataHelperFactory dataHelperFactory, string tableName);
        void EnableSequences(Logic.DataAccess.DataHelperFactory dataHelperFactory, string tableName);
    }
}

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    /// <summary>
    /// Files are addressed by string keys. Content is read as an InputStream with its size from
    /// GetContentLength, written either from a stream or from a local file path, and moved or
    /// copied between two keys.
    /// </summary>
    public interface IStreamingFileStore
    {
        long GetContentLength(string key);

        InputStream GetInputStream(string key);

        void CopyStream(string key, InputStream inStream);

        void CopyFile(string key, string filePath);

        bool Exists(string key);

        void Delete(string key, bool subkeys);

        void Move(string key1, string key2);

        void Copy(string key1, string key2);

        void Clear();

        bool IsCaseSensitiveFileSystem();

        IEnumerable<string> AsEnumerable();

        bool IsEmpty { get; }

        /// <summary>
        /// The separator used inside keys, which callers need when building a key from parts.
        /// </summary>
        string DirectorySeparator { get;  }

        /// <summary>
        /// Marked Obsolete, so each use draws a warning; CreateSubPathFileStore is the other way to
        /// derive a store from this one.
        /// </summary>
        [Obsolete]
        IStreamingFileStore CreateAlternateFileStore(string rootPath);

        IStreamingFileStore CreateSubPathFileStore(string subPath);

        string GetDisplayPath(string path);
    }
}

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    /// <summary>
    /// Adds expiry in seconds to the object store; both overloads mirror IObjectStore.set with
    /// expireSeconds inserted after the key.
    /// </summary>
    public interface IExpirableObjectStore : IObjectStore
    {
        void set(string key, int expireSeconds, object val);

        void set(string key, int expireSeconds, object val, string updateBy);

        /// <summary>
        /// Immediately flushes all objects that should be expired
        /// </summary>
        void expire();
    }

    /// <summary>
    /// Turns a key into one invariant form and a list of alternative keys; the interface fixes no
    /// order for the alternatives.
    /// </summary>
    public interface IObjectKeyHelper
    {
        string InvariantKey(string key);

        IList<string> AlternativeKeys(string key);
    }

    /// <summary>
    /// Locks are named by string ids, and every call reports its outcome as a bool; the id passed
    /// to obtainLock is the one later passed to releaseLock.
    /// </summary>
    public interface ILockProvider
    {
        /// <summary>
        /// trys to obtain a lock given a lock name
        /// </summary>
        bool obtainLock(string lockId);

        /// <summary>
        /// trys to obtain a lock given a lock name, expiration time in seconds.
        /// don't wait for the lock if not available
        /// </summary>
        bool obtainLock(string lockId, int expirationTime);

        /// <summary>
        /// trys to obtain a lock given a lock name, expiration time in seconds.
        /// will wait the passed wait time if the lock isn't immediately available
        /// </summary>
        bool obtainLockWithWait(string lockId, int expirationTime, int waitTimeout);

        /// <summary>
        /// releases the lock for this name
        /// </summary>
        bool releaseLock(string lockId);
    }

    /// <summary>
    /// Values go in and come out as object, so callers cast what get returns; the second set
    /// overload adds an updateBy string, and move reports its outcome as a bool.
    /// </summary>
    public interface IObjectStore
    {
        object get(string key);

        void set(string key, object val);

        void set(string key, object val, string updateBy);

        bool move(string oldKey, string newKey);

        void delete(string key);

        void clear();
    }

    /// <summary>
    /// Batch forms of get, set and delete over arrays or maps of keys, with the same updateBy
    /// option as the single set.
    /// </summary>
    public interface IMultiCapableObjectStore : IObjectStore
    {
        IDictionary<string, object> getMulti(string[] keys);

        void setMulti(IDictionary<string, object> keyObjectMap);

        void setMulti(IDictionary<string, object> keyObjectMap, string updateBy);

        void deleteMulti(string[] keys);
    }
}

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation
{
    /// <summary>
    /// OnError receives a scope and message for each problem reported, and OnPostValidation is the
    /// hook once validation has run.
    /// </summary>
    public interface ISchemaValidationAction
    {
        void OnError(string scope, string message);

        void OnPostValidation();
    }
}

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema
{
    /// <summary>
    /// ValidateSelfAndChildren takes a SchemaValidationContext, so a single context is handed down
    /// through an object's children.
    /// </summary>
    public interface ISchemaObject
    {
        string Name { get; }

        void ValidateSelfAndChildren(Validation.SchemaValidationContext context);
    }

    /// <summary>
    /// Reads a schema XmlDocument: type definitions, table groups and, per group, default columns,
    /// primary-key includes, tables and foreign keys, plus global columns; HardCodedColumns gives
    /// columns that come from code, not the document.
    /// </summary>
    public interface ISchemaVersionHelper
    {
        IList<XmlElement> GetTypeDefs(XmlDocument xmlDocument);
        IList<XmlElement> GetTableGroupElements(XmlDocument xmlDocument);
        IList<XmlElement> GetTableGroupDefaultColumns(XmlElement tableGroupElement);
        IList<string> GetTableGroupPrimaryKeyIncludes(XmlElement tableGroupElement);
        IList<XmlElement> GetTableElementsFromTableGroup(XmlElement tableGroupElement);
        IList<XmlElement> GetGlobalColumnElements(XmlDocument xmlDocument);
        IList<XmlElement> GetForeignKeyElements(XmlElement tableGroupElement);
        IList<ColumnInfo> HardCodedColumns { get; }
    }

    /// <summary>
    /// ChildrenFirst is 1 and ParentsFirst 2, so a zero value is not a named ordering.
    /// </summary>
    public enum SchemaOrdering
    {
        ChildrenFirst = 1, ParentsFirst
    }
}

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification
{
    /// <summary>
    /// The Can methods let a caller check whether a type conversion or a table transformation is
    /// possible before asking for its DDL.
    /// </summary>
    public interface IDdlGenerator
    {
        DdlStatements CreateTable(TableInfo table, IRenamer renamer);

        DdlStatements RenameTable(TableInfo table, string newName);

        DdlStatements DropTable(TableInfo table);

        DdlStatements CreateIndexStatement(string tableName, IndexInfo index, bool onlineMode);

        DdlStatements RenameIndex(string tableName, IndexInfo index, string newName);

        DdlStatements DropIndex(string tableName, IndexInfo index);

        DdlStatements CreatePrimaryKey(string tableName, IndexInfo primaryKey);
        DdlStatements RenamePrimaryKey(string tableName, IndexInfo primaryKey, string newPkName);
        DdlStatements DropPrimaryKey(string tableName, IndexInfo primaryKey);

        DdlStatements AddColumn(string tableName, ColumnInfo column);
        DdlStatements AddColumn(string tableName, ColumnInfo column, SPParam defaultValue);
        DdlStatements DropColumn(string tableName, ColumnInfo column);

        bool CanConvertTypes(TypeDefinition type1, TypeDefinition type2);
        DdlStatements ChangeColumnType(string tableName, ColumnInfo column, TypeDefinition type);
        DdlStatements SetColumnNullability(string tableName, ColumnInfo column, bool nullable);
        DdlStatements ChangeColumnDefault(string tableName, ColumnInfo column, string newDefault);

        DdlStatements SetColumnAutoIncrement(string tableName, ColumnInfo column, bool autoIncrement);

        DdlStatements RenameColumn(string tableName, ColumnInfo column, string newName);

        DdlStatements CreateForeignKey(ForeignKeyInfo foreignKey);
        DdlStatements DropForeignKey(ForeignKeyInfo foreignKey);

        bool CanTransform(TableInfo table1, TableInfo table2);
        bool TransformationRequiresInternalCopy(TableInfo table1, TableInfo table2);
        DdlStatements Transform(TableInfo table1, TableInfo table2);

        /// <summary>
        /// Both copy steps take an IRenamer and a table, so the names a copy receives when it is
        /// created can be reproduced when it is committed.
        /// </summary>
        DdlStatements CreateRenamedCopy(IRenamer renamer, TableInfo table);
        DdlStatements CommitRenamedCopy(IRenamer renamer, TableInfo table);

        DdlStatements Populate(TableInfo source, TableInfo target, IRenamer renamer);
    }

    /// <summary>
    /// Maps an original schema object name to a new one.
    /// </summary>
    public interface IRenamer
    {
        string Rename(string originalName);
    }
}

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy
{
    /// <summary>
    /// Tenants are looked up by numeric id or by name; UnconditionalGet sits beside Get for both
    /// keys, while GetOrCreate takes only a name.
    /// </summary>
    public interface ITenantRepository
    {
        Tenant UnconditionalGet(int tenantId);

        Tenant UnconditionalGet(string tenantName);

        Tenant Get(int tenantId);

        Tenant Get(string tenantName);

        Tenant GetOrCreate(string tenantName);

        void Rename(int tenantId, string newTenantName);

        void Deactivate(int tenantId);

        void Reactivate(int tenantId);

        void Delete(int tenantId);

        void DeleteAll();

        ICollection<Tenant> GetAll();

        ICollection<Tenant> GetAll(TenantQueryObject queryObject);

        /// <summary>
        /// Lets callers check a name's length before Rename or GetOrCreate.
        /// </summary>
        int MaxTenantNameLength { get; }
    }
}
