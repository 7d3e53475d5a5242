using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Shared.Storage.DocumentDb
{
    public static class DocumentConfiguration
    {
        public static DocumentConfiguration<T> Create<T>()
        {
            return new DocumentConfiguration<T>();
        }
    }

    /// <summary>
    /// How documents of one type are stored: the id property the store fills on create, the key,
    /// the unique indexes, the properties left out of the JSON, and what a read or write hands back.
    /// </summary>
    public class DocumentConfiguration<T>
    {
        internal PropertyInfo IdProperty { get; private set; }

        internal Func<T, string> Key { get; private set; }

        internal List<Func<T, object>> UniqueIndexes { get; } = new List<Func<T, object>>();

        internal List<string> IgnoredProperties { get; } = new List<string>();

        internal Func<T, DocumentMetadata, T> Result { get; private set; } = (document, metadata) => document;

        public DocumentConfiguration<T> HasKey(Expression<Func<T, object>> id)
        {
            IdProperty = GetProperty(id);
            return this;
        }

        /// <summary>
        /// An id of 0 is always drawn from the store's sequence on create, so this only keeps the chain.
        /// </summary>
        public DocumentConfiguration<T> IsAutoIncrement()
        {
            return this;
        }

        /// <summary>
        /// The document's key; without it the key is the id.
        /// </summary>
        public DocumentConfiguration<T> KeyBy(Func<T, string> key)
        {
            Key = key;
            return this;
        }

        /// <summary>
        /// Unique indexes are enforced on every write. Documents are only looked up by key, so
        /// other indexes need nothing stored.
        /// </summary>
        public DocumentConfiguration<T> HasIndex(Expression<Func<T, object>> index, bool unique = false)
        {
            if (unique)
            {
                UniqueIndexes.Add(index.Compile());
            }
            return this;
        }

        public DocumentConfiguration<T> IndexBy(Func<T, string> index)
        {
            return this;
        }

        public DocumentConfiguration<T> WithIndex(params Expression<Func<T, object>>[] index)
        {
            return this;
        }

        public DocumentConfiguration<T> Ignore(Expression<Func<T, object>> property)
        {
            IgnoredProperties.Add(GetProperty(property).Name);
            return this;
        }

        /// <summary>
        /// Applied to every document a create, update or read hands back, with its metadata.
        /// </summary>
        public DocumentConfiguration<T> WithMetadata(Func<T, DocumentMetadata, T> result)
        {
            Result = result;
            return this;
        }

        private static PropertyInfo GetProperty(Expression<Func<T, object>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return (PropertyInfo)((MemberExpression)body).Member;
        }
    }
}
