using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// How documents of a type are kept: their collection, id (unset ids are given by the database), revision,
    /// index values, and what the database sets on a document it gives back.
    /// </summary>
    public class DocumentConfiguration<T>
    {
        private readonly List<(string Name, Func<T, object> Value, bool IsUnique)> _indexes = new List<(string, Func<T, object>, bool)>();
        private Func<T, string> _id = _ => null;
        private MemberInfo _idMember;
        private bool _alwaysNewId;
        private Func<T, string> _revision = _ => null;
        private Func<T, DocumentMetadata, T> _metadataAction = (document, _) => document;

        internal string Name { get; private set; } = typeof(T).Name;

        public DocumentConfiguration<T> WithName(string name)
        {
            Name = name;
            return this;
        }

        public DocumentConfiguration<T> Key(Func<T, string> key)
        {
            _id = key;
            return this;
        }

        /// <summary>The id is kept in this member; when it is unset, or always when asked, the database gives one.</summary>
        public DocumentConfiguration<T> WithAutoId(Expression<Func<T, object>> id, bool alwaysNew)
        {
            var read = id.Compile();
            _id = document => Convert.ToString(read(document), System.Globalization.CultureInfo.InvariantCulture);
            _idMember = MemberAccess.Find(id);
            _alwaysNewId = alwaysNew;
            return this;
        }

        /// <summary>A unique value a document is found by, which is its id.</summary>
        public DocumentConfiguration<T> WithSingleIndex(Expression<Func<T, int>> member, Func<T, string> key, bool isUnique)
        {
            _id = key;
            _idMember = MemberAccess.Find(member);
            return this;
        }

        /// <summary>A unique key besides the id; the reader turns the key's stored bytes back into it.</summary>
        public DocumentConfiguration<T> WithKey(Func<T, string> key, Func<byte[], string> reader)
        {
            _indexes.Add(("Key", key, true));
            return this;
        }

        public DocumentConfiguration<T> Index(string name, Func<T, object> value)
        {
            _indexes.Add((name, value, false));
            return this;
        }

        public DocumentConfiguration<T> WithIndexFrom(Expression<Func<T, object>> value)
        {
            _indexes.Add((MemberAccess.Find(value).Name, value.Compile(), false));
            return this;
        }

        public DocumentConfiguration<T> WithUniqueIndex(Expression<Func<T, object>> value)
        {
            _indexes.Add((MemberAccess.Find(value).Name, value.Compile(), true));
            return this;
        }

        /// <summary>An update is refused when the document's revision is not the stored one.</summary>
        public DocumentConfiguration<T> RevisionAsString(Func<T, string> revision)
        {
            _revision = revision;
            return this;
        }

        /// <summary>Each write gives the document a new revision, as every write here does.</summary>
        public DocumentConfiguration<T> WithVersioning()
        {
            return this;
        }

        public DocumentConfiguration<T> AfterRead(Func<T, DocumentMetadata, T> metadataAction)
        {
            _metadataAction = metadataAction;
            return this;
        }

        public DocumentConfiguration<T> WithMetadata(Func<T, DocumentMetadata, T> metadataAction)
        {
            return AfterRead(metadataAction);
        }

        internal string GetId(T document) => _alwaysNewId ? null : _id(document);

        internal string GetRevision(T document) => _revision(document);

        internal IEnumerable<(string Name, object Value, bool IsUnique)> GetIndexes(T document) => _indexes.Select(i => (i.Name, i.Value(document), i.IsUnique)).ToArray();

        /// <summary>The document as the database gives it back: its id set in its id member, then its metadata.</summary>
        internal T WithStoredValues(T document, string id, DocumentTimestamp timestamp)
        {
            if (_idMember != null)
            {
                MemberAccess.Set(document, _idMember, id);
            }

            return _metadataAction(document, new DocumentMetadata(id, timestamp, timestamp));
        }
    }
}
