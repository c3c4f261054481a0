/*
 * Builds the exceptions the library throws. Each message is taken from a resource string and
 * formatted with the invariant culture around the offending object. Create, UnknownRow and
 * DuplicateSubindex only forward to another builder.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.LiveViews;

internal static class ErrorFactory {
    internal static Exception CreateInvalidOperation(object source) {
        return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, EMCommon.al, source));
    }

    internal static Exception Create(object value) {
        return CreateInvalidOperation(value);
    }

    internal static Exception ItemNotInIndex(object item) {
        return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, EMIndexing.RBIndexItemNotFound, item));
    }

    internal static Exception RowNotFound(object row) {
        return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, EMCommon.RowNotFound, row));
    }

    internal static Exception UnknownRow(object row) {
        return RowNotFound(row);
    }

    internal static Exception InvalidInnerUpdate(object inner) {
        return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, EMLiveViews.GroupJoinUpdateInnerSide, inner));
    }

    internal static Exception DuplicateSubindex(LambdaExpression keySelector) {
        return CreateInvalidLambda(keySelector);
    }

    /// <summary>
    /// A duplicate key selector is reported as an ArgumentException, while the other builders
    /// return InvalidOperationException.
    /// </summary>
    internal static ArgumentException CreateInvalidLambda(LambdaExpression keySelector) {
        return new ArgumentException(string.Format(CultureInfo.InvariantCulture, EMIndexing.IndexCollectionDuplicateKeySelector, keySelector));
    }
}
