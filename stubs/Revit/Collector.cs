// Stand-in for the Revit API (RevitAPI.dll): FilteredElementCollector and the element filters the add-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Unlike Revit, which throws InvalidOperationException when a collector with no filter applied
    /// is iterated, this stub then yields every element of the document, in ascending id order.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document _doc;
        private readonly HashSet<ElementId> _ids;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { _doc = document; }

        /// <summary>Collects only among the given elements.</summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            _doc = document;
            _ids = new HashSet<ElementId>(elementIds);
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _filters.Add(filter.Passes);
            return this;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            // Any type is accepted and matched with IsInstanceOfType; Revit throws
            // ArgumentException for classes it cannot filter natively, such as Room.
            _filters.Add(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            _filters.Add(e => !(e is ElementType));
            return this;
        }

        public IList<Element> ToElements() { return this.ToList(); }

        public IEnumerator<Element> GetEnumerator()
        {
            return _doc.AllElements.Where(e => (_ids == null || _ids.Contains(e.Id)) && _filters.All(f => f(e))).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// Does nothing here; Revit's collector frees native resources.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class ElementFilter : APIObject
    {
        internal ElementFilter(bool inverted) { Inverted = inverted; }
        internal bool Inverted { get; }
        internal bool Passes(Element e) { return Matches(e) != Inverted; }
        internal abstract bool Matches(Element e);
    }

    public abstract class ElementQuickFilter : ElementFilter { internal ElementQuickFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementSlowFilter : ElementFilter { internal ElementSlowFilter(bool inverted) : base(inverted) { } }

    /// <summary>Elements of a class or of a class derived from it.</summary>
    public class ElementClassFilter : ElementSlowFilter
    {
        private readonly Type _type;
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { _type = type; }
        internal override bool Matches(Element e) { return _type.IsInstanceOfType(e); }
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        internal override bool Matches(Element e) { return e is ElementType; }
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<long> _categories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : base(false)
        {
            _categories = new HashSet<long>(categories.Select(c => (long)c));
        }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : base(false)
        {
            _categories = new HashSet<long>(categoryIds.Select(c => c.Value));
        }
        internal override bool Matches(Element e) { return e.Category != null && _categories.Contains(e.Category.Id.Value); }
    }

    /// <summary>Every element except the given ones.</summary>
    public class ExclusionFilter : ElementQuickFilter
    {
        private readonly HashSet<ElementId> _ids;
        public ExclusionFilter(ICollection<ElementId> idsToExclude) : base(false) { _ids = new HashSet<ElementId>(idsToExclude); }
        internal override bool Matches(Element e) { return !_ids.Contains(e.Id); }
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        private readonly FilterRule _rule;
        public ElementParameterFilter(FilterRule rule) : base(false) { _rule = rule; }
        internal override bool Matches(Element e) { return _rule.Matches(e); }
    }

    public abstract class FilterRule : APIObject
    {
        internal FilterRule() { }
        internal abstract bool Matches(Element e);
    }

    public abstract class FilterableValueProvider : APIObject
    {
        internal FilterableValueProvider() { }
    }

    /// <summary>Gives the value of a built-in parameter of an element; the type parameter is the element's type id.</summary>
    public class ParameterValueProvider : FilterableValueProvider
    {
        private readonly ElementId _parameter;
        public ParameterValueProvider(ElementId parameter) { _parameter = parameter; }

        internal ElementId GetElementIdValue(Element e)
        {
            if (_parameter.Value == (long)BuiltInParameter.ELEM_TYPE_PARAM)
                return e.GetTypeId();
            Parameter p = e.get_Parameter((BuiltInParameter)_parameter.Value);
            return p == null || p.StorageType != StorageType.ElementId ? null : p.AsElementId();
        }
    }

    public abstract class FilterNumericRuleEvaluator : APIObject
    {
        internal FilterNumericRuleEvaluator() { }
        internal abstract bool Evaluate(long value, long ruleValue);
    }

    public class FilterNumericEquals : FilterNumericRuleEvaluator
    {
        public FilterNumericEquals() { }
        internal override bool Evaluate(long value, long ruleValue) { return value == ruleValue; }
    }

    public class FilterElementIdRule : FilterRule
    {
        private readonly FilterableValueProvider _provider;
        private readonly FilterNumericRuleEvaluator _evaluator;
        private readonly ElementId _value;

        public FilterElementIdRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        {
            _provider = valueProvider;
            _evaluator = evaluator;
            _value = ruleValue;
        }

        internal override bool Matches(Element e)
        {
            ElementId id = ((ParameterValueProvider)_provider).GetElementIdValue(e);
            return id != null && _evaluator.Evaluate(id.Value, _value.Value);
        }
    }
}
