// Stand-in for Spring.NET's TransactionAttribute (Spring.NET is not served here).
// It only marks transaction boundaries, as the code uses it; no proxy reads it.
using System;
using System.Data;

namespace Spring.Transaction.Interceptor
{
    /// <summary>
    /// Marks a method as running in a transaction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public sealed class TransactionAttribute : Attribute
    {
        public TransactionAttribute()
        {
        }

        public TransactionAttribute(IsolationLevel isolationLevel)
        {
            IsolationLevel = isolationLevel;
        }

        public IsolationLevel IsolationLevel { get; }

        public bool ReadOnly { get; set; }
    }
}
