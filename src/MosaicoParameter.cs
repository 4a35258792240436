/*
 * Holds a named set of rules that turn a Revit element into a text value, and is saved to and
 * loaded from JSON through its opted-in properties. AddRule and RemoveRule rebuild the id pool
 * from the current Rules list before each change, so rule ids stay unique within this parameter.
 * CalculateValue picks one rule for an element, matching by category first and by family name
 * second. It then passes the element and its type to that rule's own CalculateValue.
 * ApplicableCategoryIds adds to the explicit category lists the categories that a document's
 * elements reach through the rules' family names.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReviLink2k25n
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MosaicoParameter
    {
        [JsonProperty(PropertyName = "Id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Rules")]
        public List<MosaicoParameterRule> Rules { get; set; }

        [JsonProperty(PropertyName = "IsProjectParameter")]
        public bool IsProjectParameter { get; set; }

        /// <summary>
        /// Rule id pool, not serialized. AddRule and RemoveRule refill it from Rules before using
        /// it, so its state from earlier calls does not matter.
        /// </summary>
        private IntegerIds _ruleIds = new IntegerIds(0, 100);

        #region Costructor
        public MosaicoParameter()
        {
            Name = "";
            Id = 0;
            Rules = new List<MosaicoParameterRule>();
            IsProjectParameter = false;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Deep copy made by a JSON round trip. Only members marked JsonProperty carry over, and
        /// the copy gets a fresh, empty id pool.
        /// </summary>
        public MosaicoParameter Copy()
        {
            string strMosaicoParameter = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<MosaicoParameter>(strMosaicoParameter);
        }


        /// <summary>
        /// Stamps the rule with a pooled id, a name built from "Regola" plus that id (id 3 gives
        /// "Regola3") and this parameter's Id. The id is returned even when the rule was not added,
        /// so callers can check its sign.
        /// </summary>
        public int AddRule(MosaicoParameterRule rule)
        {
            _ruleIds.Reset(Rules.Select(item => item.Id));
            rule.Id = _ruleIds.NewId();
            rule.Name = @"Regola" + rule.Id;
            rule.MosaicoParameterId = Id;
            // A negative id from the pool leaves the rule out of Rules.
            if (rule.Id >= 0)
                Rules.Add(rule);

            return rule.Id;
        }

        /// <summary>
        /// Returns false when no rule has that id. Otherwise it removes the first match and hands
        /// its id back to the refreshed pool.
        /// </summary>
        public bool RemoveRule(int ruleId)
        {
            _ruleIds.Reset(Rules.Select(item => item.Id));
            var rule = Rules.FirstOrDefault(item => item.Id == ruleId);
            if (rule == null)
                return false;

            Rules.Remove(rule);
            _ruleIds.ReleaseId(rule.Id);

            return true;
        }

        /// <summary>
        /// The incoming rule takes the old rule's position as given. Its Id, Name and
        /// MosaicoParameterId are not reassigned here, unlike in AddRule.
        /// </summary>
        public bool ReplaceRule(int ruleId, MosaicoParameterRule rule)
        {
            var oldRule = Rules.FirstOrDefault(item => item.Id == ruleId);

            if (rule == null || oldRule == null)
                return false;

            int ruleIndex = Rules.IndexOf(oldRule);

            Rules[ruleIndex] = rule;

            return true;
        }

        public string GetRuleName(int ruleId)
        {
            var rule = Rules.FirstOrDefault(item => item.Id == ruleId);

            return rule?.Name;
        }

        public bool IsRuleValid(int ruleId)
        {
            var rule = Rules.FirstOrDefault(item => item.Id == ruleId);

            return rule != null && rule.IsValid;
        }

        /// <summary>
        /// Builds the label shown for a project parameter: true with "Area" gives "Mosaico - Area",
        /// and false gives "-" whatever the name.
        /// </summary>
        public static string GetProjectParameterName(bool isProjectParameter, string name)
        {
            if (isProjectParameter)
                return "Mosaico - " + name;
            else
                return "-";
        }

        /// <summary>
        /// Returns false, with an empty value, for a null element, an element with no category, or
        /// one that Ext_IsVisibleByUser rejects. Otherwise it returns whatever the chosen rule's
        /// CalculateValue returns.
        /// </summary>
        public bool CalculateValue(Element elm, out string value)
        {
            value = "";

            if (elm == null)
                return false;
            if (elm.Category == null)
                return false;

            string catId = elm.Category.Id.Value.ToString();
            ElementId elmTypeId = elm.GetTypeId();
            ElementType eType = elm.Document.GetElement(elmTypeId) as ElementType;

            if(!elm.Ext_IsVisibleByUser())
                return false;

            // The first rule in list order wins. A rule with AllCategoryNames placed before a
            // category-specific rule therefore takes every element.
            MosaicoParameterRule rule = Rules.FirstOrDefault(item => item.CategoryIds.Contains(catId) || item.AllCategoryNames);
            // Family names are only tried when no category rule matched and the element has a type
            // to read the family name from.
            if (rule == null && eType != null)
            {
                string famName = eType.FamilyName;
                rule = Rules.FirstOrDefault(item => item.FamilyNames.Contains(famName));
            }

            if (rule == null)
                return false;

            return rule.CalculateValue(elm, eType, out value);
        }

        /// <summary>
        /// An empty Rules list counts as valid, because All is true on an empty sequence.
        /// </summary>
        public bool IsValid()
        {
            return Rules.All(item => item.IsValid);
        }

        /// <summary>
        /// Collects the category ids listed in any rule, then adds the category id of every type in
        /// a given family. Only types used by non-type elements in top-level model categories are
        /// counted. AllCategoryNames is not considered here.
        /// </summary>
        public IEnumerable<string> ApplicableCategoryIds( Document doc)
        {
            IEnumerable<string> catIds = Rules.SelectMany(item => item.CategoryIds);

            var famNames = new HashSet<string>(Rules.SelectMany(item => item.FamilyNames));


            List<BuiltInCategory> cats = new List<BuiltInCategory>();
            foreach (BuiltInCategory cat in Enum.GetValues(typeof(BuiltInCategory)))
            {
                try
                {

                    // Some BuiltInCategory values have no category in a document, or throw on
                    // lookup. Those are skipped by the empty catch.
                    Category category = doc.Settings.Categories[cat];
                    if (category != null && category.CategoryType == CategoryType.Model && category.Parent == null)
                        cats.Add(cat);
                }
                catch (Exception)
                {
                }

            }

            // Maps each instance to its type and keeps types whose family name appears in a rule.
            // Grouping by category id then yields each such category once.
            IEnumerable<string> ids_instances =
                from item in new FilteredElementCollector(doc).WherePasses(new ElementIsElementTypeFilter(true)).WherePasses(new ElementMulticategoryFilter(cats)).Select(item => doc.GetElement(item.GetTypeId()))
                where 
                (item != null) &&
                (item is ElementType) &&
                (item.Category != null)
                && famNames.Contains((item as ElementType).FamilyName)
                group item by item.Category.Id.Value.ToString() into g
                select g.Key;

            catIds = catIds.Union(ids_instances);

            return catIds.Distinct();
        }

        public bool ContainsCategory (string catId)
        {
            return Rules.Any(item => item.CategoryIds.Contains(catId));
        }

        public bool ContainsFamily(string famName)
        {
            return Rules.Any(item => item.FamilyNames.Contains(famName));
        }
        #endregion
    }
}
