/*
 * Holds a project's MosaicoParameter definitions and keeps their Ids unique within 100 to 199.
 * Each add or remove first rebuilds the IntegerIds pool from the Ids now in Parameters, so the
 * pool needs no saved state and matches the list after deserialization or direct edits.
 * LoadFromVersion1 turns the older name-only list into full parameters by matching names against
 * the document's project parameters, and Copy deep-copies through JSON.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReviLink2k25n
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MosaicoParameters
    {
        /// <summary>
        /// Ids must stay unique here, since GetMosaicoParameterNames builds a dictionary keyed by
        /// Id and ToDictionary throws on duplicate keys.
        /// </summary>
        [JsonProperty(PropertyName = "Parameters")]
        public List<MosaicoParameter> Parameters { get; set; }

        [JsonProperty(PropertyName = "FormuleFattoriParameterId")]
        public int FormuleFattoriParameterId { get; set; }

        /// <summary>
        /// Not serialized; it is rebuilt from Parameters before each use rather than relied on to
        /// be current.
        /// </summary>
        private IntegerIds _mosaicoParameterIds = new IntegerIds(100, 100);

        public MosaicoParameters()
        {
            Parameters = new List<MosaicoParameter>();
        }

        //--------------------------------------------------------------------------------------------------------------------
        public void LoadFromVersion1(ParametriMosaico pars)
        {
            // Migration depends on which project parameters exist in the active document when it
            // runs.
            var revitInfos = CSReviLink.RawGetProjectParametersInfo(CSGlobals.ActiveDocument);
            foreach (var par in pars.Parametri)
            {
                var revitInfo = revitInfos.FirstOrDefault(item => item.Name == par.Nome);
                // Names with no matching project parameter are skipped.
                if (revitInfo != null)
                {
                    // Instance-bound parameters become non-type items, and the built-in parameter
                    // enum is stored as its int value.
                    var pm = new ParameterItem()
                    {
                        DefinitionName = revitInfo.Name,
                        IsTypeParameter = !revitInfo.BoundToInstance,
                        BuiltInParam = (int)revitInfo.BuiltInParam,
                    };
                    // Each migrated parameter gets a single rule that covers all categories, with
                    // the old name as the rule text.
                    var rule = new MosaicoParameterRule()
                    {
                        AllCategoryNames = true,
                        Name = "Tutte le categorie",
                        Rule = par.Nome,
                        Id = 0
                    };
                    rule.Parameters.Add(pm);
                    var mp = new MosaicoParameter()
                    {
                        Name = par.Nome,
                        Id = 0,
                        IsProjectParameter = false,
                        Rules = new List<MosaicoParameterRule>() { rule }
                    };

                    // Id 0 is a placeholder that AddMosaicoParameter overwrites; nothing is added
                    // once 100 parameters exist.
                    AddMosaicoParameter(mp);
                }
            }
        }


        //--------------------------------------------------------------------------------------------------------------------
        public MosaicoParameters Copy()
        {
            // Round-trips through JSON, so only JsonProperty members are copied and the result is
            // built from new objects.
            var serialized = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<MosaicoParameters>(serialized);
        }

        //--------------------------------------------------------------------------------------------------------------------
        public int AddMosaicoParameter(MosaicoParameter mpar)
        {
            // Rebuilding the pool first means the new Id is never already taken. Example: with Ids
            // 100 and 101 in use the next add gets 102, and after 101 is removed the next add gets
            // 101.
            _mosaicoParameterIds.Reset(Parameters.Select(item => item.Id));
            mpar.Id = _mosaicoParameterIds.NewId();
            // -1 means all 100 Ids are taken; the parameter is then left out of the list but still
            // returned with Id -1.
            if (mpar.Id >= 0)
            {
                Parameters.Add(mpar);
            }
            return mpar.Id;
        }

        //--------------------------------------------------------------------------------------------------------------------
        public bool RemoveMosaicoParameter(int mparId)
        {
            _mosaicoParameterIds.Reset(Parameters.Select(item => item.Id));
            var mpar = Parameters.FirstOrDefault(item => item.Id == mparId);
            if (mpar == null)
            {
                return false;
            }
            Parameters.Remove(mpar);
            // The next add or remove rebuilds the pool from Parameters regardless.
            _mosaicoParameterIds.ReleaseId(mpar.Id);

            return true;
        }

        //--------------------------------------------------------------------------------------------------------------------
        public bool ReplaceMosaicoParameter(int mparId, MosaicoParameter mpar)
        {
            // The replacement keeps its own Id, which is not changed to mparId.
            var mparToRemove = Parameters.FirstOrDefault(item => item.Id == mparId);
            if (mparToRemove == null || mpar == null)
            {
                return false;
            }
            var i = Parameters.IndexOf(mparToRemove);
            Parameters[i] = mpar;
            return true;
        }

        //--------------------------------------------------------------------------------------------------------------------
        public MosaicoParameter CopyMosaicoParameter(int mparId)
        {
            // Looks up by Id and returns MosaicoParameter.Copy, for edits that
            // ReplaceMosaicoParameter can apply later.
            return Parameters.FirstOrDefault(item => item.Id == mparId).Copy();
        }

        //--------------------------------------------------------------------------------------------------------------------
        public Dictionary<int, string> GetMosaicoParameterNames()
        {
            return Parameters.ToDictionary(item => item.Id, item => item.Name);
        }

        //--------------------------------------------------------------------------------------------------------------------
        public Dictionary<int, string> GetProjectParameterNames()
        {
            // Only parameters flagged IsProjectParameter appear, with names converted by
            // MosaicoParameter.GetProjectParameterName.
            return Parameters.Where(item => item.IsProjectParameter).ToDictionary(
                item => item.Id,
                item => MosaicoParameter.GetProjectParameterName(true, item.Name));
        }


        //--------------------------------------------------------------------------------------------------------------------
        public IEnumerable<ParameterItem> GetParameterItems()
        {
            // Flattens every rule of every parameter into one sequence; evaluation is deferred, so
            // it reflects Parameters at enumeration time.
            return Parameters.SelectMany(mpar => mpar.Rules.SelectMany(rule => rule.Parameters));
        }
    }
}
