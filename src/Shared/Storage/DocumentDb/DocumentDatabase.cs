using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// A store of JSON documents by type and key. The calls without a transaction run in a
    /// transaction of their own.
    /// </summary>
    public abstract class DocumentDatabase
    {
        private readonly ConcurrentDictionary<Type, object> configurations = new ConcurrentDictionary<Type, object>();

        public void Configure<T>(DocumentConfiguration<T> configuration)
        {
            configurations[typeof(T)] = configuration;
        }

        public void Configure<T>(Action<DocumentConfiguration<T>> configure)
        {
            var configuration = DocumentConfiguration.Create<T>();
            configure(configuration);
            Configure(configuration);
        }

        /// <summary>
        /// Gives back the document as stored, with its id.
        /// </summary>
        public abstract Task<T> CreateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken);

        /// <summary>
        /// Replaces the stored document with the same key; throws when there is none.
        /// </summary>
        public abstract Task<T> UpdateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken);

        public Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return InTransactionAsync(transaction => CreateAsync(transaction, document, cancellationToken), cancellationToken);
        }

        public Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return InTransactionAsync(transaction => UpdateAsync(transaction, document, cancellationToken), cancellationToken);
        }

        protected abstract Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken);

        protected DocumentConfiguration<T> GetConfiguration<T>()
        {
            return configurations.TryGetValue(typeof(T), out var configuration) ? (DocumentConfiguration<T>)configuration : DocumentConfiguration.Create<T>();
        }

        private async Task<TResult> InTransactionAsync<TResult>(Func<IDatabaseTransaction, Task<TResult>> action, CancellationToken cancellationToken)
        {
            using (var transaction = await BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                var result = await action(transaction).ConfigureAwait(false);
                transaction.Commit();
                return result;
            }
        }
    }
}
