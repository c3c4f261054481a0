/*
 * Combines transactions so that one scope opens them all, and wraps actions so they run inside a
 * transaction's scope. CombineTransactions returns a CompositeTransaction whose Scope opens each
 * inner scope and returns one disposable that closes them together.
 */
using System;
using System.Collections.Generic;
using C1.LiveLinq;
using C1.LiveLinq.Utils;

internal class TransactionUtilities
{
    internal static ITransaction CombineTransactions(IEnumerable<ITransaction> transactions)
    {
        return new CompositeTransaction(transactions);
    }

    /// <summary>
    /// A null action yields null, not a no-op delegate; the scope opens anew on every call of the
    /// returned delegate and is disposed even if the action throws.
    /// </summary>
    internal static Action InScopeAction(Action action, ITransaction transaction)
    {
        if (action == null)
            return null;

        return () =>
        {
            using (transaction.Scope())
                action();
        };
    }

    private class CompositeTransaction : ITransaction
    {
        private readonly IEnumerable<ITransaction> _transactions;

        public CompositeTransaction(IEnumerable<ITransaction> transactions)
        {
            _transactions = transactions;
        }

        public IDisposable Scope()
        {
            var scopes = new List<IDisposable>();

            // The transaction sequence is enumerated again on each Scope call, and null scopes are
            // left out so the closing loop needs no null check.
            foreach (var transaction in _transactions)
            {
                var scope = transaction.Scope();
                if (scope != null)
                    scopes.Add(scope);
            }

            return Disposable.Create(() =>
            {
                foreach (var scope in scopes)
                    scope.Dispose();
            });
        }

        public TransactionState State
        {
            get { throw new NotImplementedException(); }
        }

        public void Commit()
        {
            throw new NotImplementedException();
        }

        public void Rollback()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        public bool HasChanges
        {
            get { throw new NotImplementedException(); }
        }
    }
}
