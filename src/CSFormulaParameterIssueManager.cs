/*
 * Steps through formula parameters that were not found on their elements and applies a chosen
 * replacement to each. Run shows ParametriIssuesDlg with this manager; ResolveIssues then takes an
 * answer for the issue at CurrentIssueIndex. Each answer is remembered under a group-name key and
 * reused for later issues with the same key, so the index moves on by itself until an issue has no
 * usable answer. A replacement rewrites the quoted name in the article's five formulas and in the
 * strings stored on the element and its type. Parameter name lists are cached per type id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
    public class CSFormulaParameterIssueManager
    {
        private List<CSFormulaParameterIssue> _formulaParameterIssues = new List<CSFormulaParameterIssue>();
        public int CurrentIssueIndex { get; set; }

        /// <summary>
        /// Null once CurrentIssueIndex reaches the number of issues, which is how the resolving
        /// loops stop.
        /// </summary>
        public CSFormulaParameterIssue? CurrentIssue
        {
            get
            {
                if (CurrentIssueIndex >= _formulaParameterIssues.Count) return null;
                return _formulaParameterIssues[CurrentIssueIndex];
            }
        }

        /// <summary>
        /// Keys come from ComposeParamDesc; an entry is added only when its key is absent, so the
        /// first answer for a key is the one reused.
        /// </summary>
        private Dictionary<string, FormulaParameterIssueInfo> ReplacedParamsName = new(); //Parametro mancante => parametro sostitutivo. Valore null => Nessuna sostituzione! Non è chiaro se sovrapporre per stesso categoria!
        /// <summary>
        /// Keyed by type id, so every element of one type shares the list built for the first of
        /// them asked, instance parameters included.
        /// </summary>
        private Dictionary<ElementId, List<FormulaParameterIssueInfo>> _elemParameters = new();//Cache dei parametri degli elemeni

        private List<string> _paramsNameUnivoci = new List<string>(); //Tutti i nomi dei parametri mancanti.

        public void AddFormulaParameterIssue(CSFormulaParameterIssue issue)
        {
            _formulaParameterIssues.Add(issue);
        }

        /// <summary>
        /// Only the issues and the parameter cache are emptied; remembered replacements, the
        /// unique-name list and CurrentIssueIndex keep their values.
        /// </summary>
        public void Clear()
        {
            _formulaParameterIssues.Clear();
            _elemParameters.Clear();
        }

        public bool AnyIssues()
        {
            if (_formulaParameterIssues.Any()) return true;
            return false;
        }

        /// <summary>
        /// 0 records that the current key gets no replacement; a value k above 0 picks entry k-1 of
        /// the sorted list from GetElemParamsName, so 3 means index 2. CurrentIssue must not be
        /// null here, since its element's document opens the transaction.
        /// </summary>
        public void ResolveIssues(int elemParamIndex)
        {
            //-1 => NULL
            if (elemParamIndex == 0) //-1
            {
                string paramDesc = GetCurrentIssueDesc();
                if (!ReplacedParamsName.ContainsKey(paramDesc))
                {
                    ReplacedParamsName.Add(paramDesc, new FormulaParameterIssueInfo {Name=paramDesc, IsNothing = true });
                }

                // After the answer, following issues are resolved automatically from remembered
                // replacements until one needs the user; those write stored parameters too, so
                // inside a transaction as below.
                Transaction transNothing = new Transaction(CurrentIssue.Element.Document, "ResolveParamsIssues");
                transNothing.Start();
                // The current issue is left as it is; later issues with the same key find the
                // IsNothing entry, whose Name equals their own key, so
                // ReplaceCurrentIssueParamName returns at once and they are passed over.
                CurrentIssueIndex += 1;
                while (ResolveCurrentIssue())
                {
                    CurrentIssueIndex += 1;
                }
                transNothing.Commit();
                return;
            }

            // Replacing writes stored parameters, which Revit only allows inside an open
            // transaction.
            // The transaction is on the issue's element's own document, as below.
            Transaction trans = new Transaction(CurrentIssue.Element.Document, "ResolveParamsIssues");
            trans.Start();
            // The index advances even when the chosen entry is not found and no remembered answer
            // applies, leaving that issue unchanged.
            ResolveCurrentIssue(elemParamIndex - 1);
            CurrentIssueIndex += 1;
            // Stops at the first issue whose key has no usable remembered answer, or after the
            // last issue.
            while (ResolveCurrentIssue())
            {
                CurrentIssueIndex += 1;
            }
            if (trans != null && trans.HasStarted())
            {
                trans.Commit();
            }
        }

        public void Run()
        {
            if (!AnyIssues())
            {
                return;
            }

            ParametriIssuesDlg parametriIssueDlg = new ParametriIssuesDlg();
            parametriIssueDlg.IssuesManager = this;
            parametriIssueDlg.ShowDialog();
        }

        /// <summary>
        /// Example: group "Dimensions" and name "Width" give "Dimensions-Width", and an empty group
        /// gives "-Width".
        /// </summary>
        static public string ComposeParamDesc(string group, string name)
        {
            return String.Join("-", new string[] { group, name });
        }

        /// <summary>
        /// Splits on every '-' and keeps only the first two pieces: "-Width" gives an empty group
        /// and name "Width", "A-B-C" gives group "A" and name "B", and text with no '-' gives a
        /// null group.
        /// </summary>
        static public void DecomposeParamDesc(string input, out string group, out string name)
        {
            group = null;
            name = null;

            var parts = input.Split('-');
            if (parts.Count() >= 2)
            {
                group = parts[0];
                name = parts[1];
            }
            else if(parts.Count() == 1)
            {
                name = parts[0];
            }
        }

        /// <summary>
        /// Lists the keys built by CreateParametersNameUnivoci that have no remembered answer yet,
        /// with no-replacement answers also counting as answered; it stays empty until that method
        /// has run.
        /// </summary>
        public List<string> GetParametersNameUnivoci()
        {
            return _paramsNameUnivoci.Where(item => !ReplacedParamsName.ContainsKey(item)).ToList();
        }

        public void CreateParametersNameUnivoci()
        {
            // The HashSet drops keys shared by several issues before the list is stored.
            _paramsNameUnivoci = new HashSet<string>(_formulaParameterIssues.Select(item => ComposeParamDesc(item.ParameterNotFoundGroup,item.ParameterNotFoundName))).ToList();
        }

        /// <summary>
        /// Instance parameters come first, then type parameters, both read through
        /// GetMosaicoAttribData; the list is sorted by name before caching, and the indices used by
        /// ResolveIssues and GetCurrentIssueElemParam are positions in this sorted list.
        /// </summary>
        public List<FormulaParameterIssueInfo> GetElemParamsName(Element elem)
        {
            if (elem == null) return null;
            ElementId typeId = elem.GetTypeId();
            if (_elemParameters.ContainsKey(typeId))
            {
                return _elemParameters[typeId];
            }

            List<FormulaParameterIssueInfo> result = new List<FormulaParameterIssueInfo>(); //Nota: Potrebbe doppiare il parametro! Si va avanti lo stesso ed va meglio anche perchè verrà richiesto all'utente da quale sceglierlo se capita.
            bool bIsWritable = false;
            List<RevitPropInfo2> lstParamsIstanza = new List<RevitPropInfo2>();
            CSCache.CSElemCache.GetMosaicoAttribData(elem.GetOrderedParameters(), ref lstParamsIstanza, ref bIsWritable);
            result.AddRange(lstParamsIstanza.Select(item => new FormulaParameterIssueInfo
            {
                Name = item.strPName,
                IsTypeParameter = false,
            }));

            // An element whose type id resolves to nothing contributes only its instance
            // parameters.
            Element elType = elem.Document.GetElement(typeId);
            if (elType != null)
            {
                List<RevitPropInfo2> lstParamsTipo = new List<RevitPropInfo2>();
                CSCache.CSElemCache.GetMosaicoAttribData(elType.GetOrderedParameters(), ref lstParamsTipo, ref bIsWritable);
                result.AddRange(lstParamsTipo.Select(item => new FormulaParameterIssueInfo
                {
                    Name = item.strPName,
                    IsTypeParameter = true
                }));
            }
            
            _elemParameters.Add(typeId, result.OrderBy(item=>item.Name).ToList());
            return _elemParameters[typeId];
        }

        public string GetCurrentIssueDesc()
        {
            if(CurrentIssue != null)
            {
                return ComposeParamDesc(CurrentIssue.ParameterNotFoundGroup, CurrentIssue.ParameterNotFoundName);
            }
            return null;
        }

        public List<CSFormulaParameterIssue> GetElementIssues(Element elem)
        {
            return _formulaParameterIssues.Where(item => item.Element == elem).ToList();

        }

        /// <summary>
        /// Without an index, or when the index finds nothing, the remembered answer for the key is
        /// used. A remembered parameter counts only if a parameter with that name exists for this
        /// element's type, while an IsNothing answer is taken as it is; when nothing applies, it
        /// returns false and leaves the issue unchanged.
        /// </summary>
        internal bool ResolveCurrentIssue(int elemParamIndex = -1)
        {
            if (CurrentIssue == null) return false;
            FormulaParameterIssueInfo? elemParamInfo = null;
            if (elemParamIndex >= 0)
            {
                //Cerca tra i parametri esistenti
                elemParamInfo = GetCurrentIssueElemParam(elemParamIndex);
            }

            string paramDesc = GetCurrentIssueDesc();
            //Cerca tra i parametri sostituti
            if (elemParamInfo == null)
            {
                if (ReplacedParamsName.ContainsKey(paramDesc))
                {
                    elemParamInfo = ReplacedParamsName[paramDesc];
                }

                if(elemParamInfo != null && !elemParamInfo.IsNothing)
                {
                    FormulaParameterIssueInfo? elemParamInc = GetElemParamsName(CurrentIssue.Element).FirstOrDefault(item => item.Name == elemParamInfo.Name);
                    if (elemParamInc == null)
                    {
                        //Questo parametro non esiste in questo elemento
                        elemParamInfo = null;
                    }
                }
            }

            if (elemParamInfo == null) return false;

            //Sostituisci il parametro sostitutivo per questo problema
            ReplaceCurrentIssueParamName(elemParamInfo);
            if (!ReplacedParamsName.ContainsKey(paramDesc))
            {
                ReplacedParamsName.Add(paramDesc, elemParamInfo);
            }
            return true;
        }

        /// <summary>
        /// Reads only the cache: null comes back if GetElemParamsName has not yet run for this type
        /// or if the index is outside the list.
        /// </summary>
        public FormulaParameterIssueInfo? GetCurrentIssueElemParam(int elemParamsIndex)
        {
            var typeId = CurrentIssue.Element.GetTypeId();
            List<FormulaParameterIssueInfo> parInfo = null;
            if (!_elemParameters.TryGetValue(typeId, out parInfo))
            {
                return null;
            }

            if (0 <= elemParamsIndex && elemParamsIndex < parInfo.Count)
            {
                return parInfo[elemParamsIndex];
            }
            return null;
        }

        //Replace strings
        public void ReplaceCurrentIssueParamName(FormulaParameterIssueInfo elemParamInfo)
        {
            if (CurrentIssue == null) {
                return;
            }
            // Names stand in the formulas between double quotes, so the quoted name is replaced:
            // a longer name that contains it stays as it is.
            string frmParamFull = "\"" + GetCurrentIssueDesc() + "\"";
            string replacedParamFull = "\"" + elemParamInfo.Name + "\"";
            // A no-replacement answer carries the issue's own key as Name, so it stops here.
            if (frmParamFull == replacedParamFull) return;
            // Example: for key G-N answered with parameter P, every quoted G-N in the five
            // formulas becomes quoted P, and the group is dropped.
            CurrentIssue.ArtInfo.strFrmAlt = CurrentIssue.ArtInfo.strFrmAlt.Replace(frmParamFull, replacedParamFull);
            CurrentIssue.ArtInfo.strFrmLar = CurrentIssue.ArtInfo.strFrmLar.Replace(frmParamFull, replacedParamFull);
            CurrentIssue.ArtInfo.strFrmLun = CurrentIssue.ArtInfo.strFrmLun.Replace(frmParamFull, replacedParamFull);
            CurrentIssue.ArtInfo.strFrmPU = CurrentIssue.ArtInfo.strFrmPU.Replace(frmParamFull, replacedParamFull);
            CurrentIssue.ArtInfo.strFrmQta = CurrentIssue.ArtInfo.strFrmQta.Replace(frmParamFull, replacedParamFull);

            //Aggiorna le informazioni salvate nella categoria
            Parameter outParameter = null;
            ElementId typeId = CurrentIssue.Element.GetTypeId();
            // The same text replacement is written to the string parameter that
            // GetMosaicoParameters finds on the type (false) and on the instance (true); each is
            // changed only when found and holding a value, and Set relies on the transaction
            // opened by ResolveIssues.
            if (CSGlobals.GetMosaicoParameters(CurrentIssue.Element.Document.GetElement(typeId), out outParameter, false))
            {
                if (outParameter.HasValue)
                {
                    string strInfoTipo = outParameter.AsString();
                    strInfoTipo = strInfoTipo.Replace(frmParamFull, replacedParamFull);
                    outParameter.Set(strInfoTipo);
                }
            }

            outParameter = null;
            if (CSGlobals.GetMosaicoParameters(CurrentIssue.Element, out outParameter, true)) //Sono istanze
            {
                if (outParameter.HasValue)
                {
                    string strInfoIstanza = outParameter.AsString();
                    strInfoIstanza = strInfoIstanza.Replace(frmParamFull, replacedParamFull);
                    outParameter.Set(strInfoIstanza);
                }
            }
        }
    }

    public class FormulaParameterIssueInfo
    {
        public string Name { get; set; } = string.Empty;
        public bool IsTypeParameter { get; set; }
        /// <summary>
        /// True marks a recorded no-replacement answer, whose Name ResolveIssues sets to the
        /// issue's own key.
        /// </summary>
        public bool IsNothing { get; set; } //Occorre se il valore è cambiato dal default (null)
    }

}
