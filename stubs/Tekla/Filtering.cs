// Stand-in for Tekla Structures' Open API namespaces Tekla.Structures.Filtering and .Filtering.Categories:
// binary filter expressions on a part's name (string) and class (number), evaluated by ModelObjectSelector.GetObjectsByFilter.
using System.Collections.Generic;
using System.Globalization;
using Tekla.Structures.Model;

namespace Tekla.Structures.Filtering
{
    /// <summary>
    /// Each expression is evaluated against one part. Leaves give its name, its class parsed as a
    /// number, or a constant. A binary expression compares its two sides with object Equals,
    /// ignoring the operator, and a collection matches when any item does.
    /// </summary>
    public enum StringOperatorType { IS_EQUAL }
    public enum NumericOperatorType { IS_EQUAL }
    public enum BinaryFilterOperatorType { BOOLEAN_OR }

    public abstract class FilterExpression
    {
        internal abstract object Evaluate(Part part);
    }

    public abstract class StringFilterExpression : FilterExpression { }
    public abstract class NumericFilterExpression : FilterExpression { }

    public class StringConstantFilterExpression : StringFilterExpression
    {
        private readonly string value;
        public StringConstantFilterExpression(string Value) { value = Value; }
        internal override object Evaluate(Part part) { return value; }
    }

    public class NumericConstantFilterExpression : NumericFilterExpression
    {
        private readonly double value;
        public NumericConstantFilterExpression(double Value) { value = Value; }
        internal override object Evaluate(Part part) { return value; }
    }

    public class BinaryFilterExpression : FilterExpression
    {
        private readonly FilterExpression left, right;

        public BinaryFilterExpression(StringFilterExpression Left, StringOperatorType Operator, StringConstantFilterExpression Right) { left = Left; right = Right; }
        public BinaryFilterExpression(NumericFilterExpression Left, NumericOperatorType Operator, NumericConstantFilterExpression Right) { left = Left; right = Right; }

        internal override object Evaluate(Part part) { return Equals(left.Evaluate(part), right.Evaluate(part)); }
    }

    public class BinaryFilterExpressionItem
    {
        public BinaryFilterExpressionItem(BinaryFilterExpression FilterExpression, BinaryFilterOperatorType BinaryFilterItemOperatorType) { Expression = FilterExpression; }
        internal BinaryFilterExpression Expression { get; }
    }

    // The items joined by their operators (only OR exists here).
    public class BinaryFilterExpressionCollection : FilterExpression
    {
        private readonly List<BinaryFilterExpressionItem> items = new List<BinaryFilterExpressionItem>();

        public void Add(BinaryFilterExpressionItem item) { items.Add(item); }

        internal override object Evaluate(Part part) { return items.Exists(item => (bool)item.Expression.Evaluate(part)); }
    }
}

namespace Tekla.Structures.Filtering.Categories
{
    public static class PartFilterExpressions
    {
        public class Name : StringFilterExpression
        {
            internal override object Evaluate(Part part) { return part.Name; }
        }

        // The class compared as a number; a class that is not a number matches nothing.
        public class Class : NumericFilterExpression
        {
            internal override object Evaluate(Part part)
            {
                double value;
                return double.TryParse(part.Class, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (object)value : null;
            }
        }
    }
}
