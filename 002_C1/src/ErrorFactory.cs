using System;
using System.Globalization;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq.Indexing;

/// <summary>
/// Messages are formatted with the invariant culture, inserting the given object into resource
/// text.
/// </summary>
internal static class ErrorFactory {
    internal static Exception CreateInvalidOperation(object source) {
        return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, EMCommon.al, source));
    }

    internal static ArgumentException CreateInvalidLambda(LambdaExpression keySelector) {
        return new ArgumentException(string.Format(CultureInfo.InvariantCulture, EMIndexing.IndexCollectionDuplicateKeySelector, keySelector));
    }
}
