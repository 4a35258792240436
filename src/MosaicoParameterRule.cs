/*
 * One rule of a Mosaico parameter: a template that mixes parameter names with literal text, plus
 * the categories and families it applies to. The template has two forms with the same syntax, with
 * literal text between double quotes. UserRule holds display names and Rule holds internal names.
 * LoadRuleFromUserRule and LoadUserRuleFromRule translate one form into the other against a set of
 * available ParameterItem objects. CalculateValue walks Rule, reads each referenced parameter from
 * the element, its type, a related room or its materials, and joins the values with the literal
 * text. These three methods each reset the private RuleError, which IsValid reports.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReviLink2k25n

{
    [JsonObject(MemberSerialization.OptIn)]
    public class MosaicoParameterRule
    {
        [JsonProperty(PropertyName = "Id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "UserRule")]
        public string UserRule { get; protected set; }

        [JsonProperty(PropertyName = "Rule")]
        public string Rule { get; set; }

        [JsonProperty(PropertyName = "MosaicoParameterId")]
        public int MosaicoParameterId { get; set; }

        [JsonProperty(PropertyName = "AllCategoryNames")]
        public bool AllCategoryNames = false;

        [JsonProperty(PropertyName = "FamilyNames")]
        public List<string> FamilyNames = new List<string>();

        [JsonProperty(PropertyName = "CategoryIds")]
        public List<string> CategoryIds = new List<string>();

        [JsonProperty(PropertyName = "Parameters")]
        public List<ParameterItem> Parameters = new List<ParameterItem>();

        /// <summary>
        /// Reflects only the last Load or CalculateValue call, since each of them resets RuleError
        /// first.
        /// </summary>
        public bool IsValid { get { return RuleError == RuleError.NESSUN_ERRORE; } }

        /// <summary>
        /// Not serialized, so a Copy or a freshly loaded rule starts at the constructor's
        /// NESSUN_ERRORE until a Load method runs.
        /// </summary>
        private RuleError RuleError { get; set; }

        /// <summary>
        /// Splits templates into alternating pieces. Even-indexed pieces are parameter names and
        /// odd-indexed pieces are literal text, so the quotes surround the text.
        /// </summary>
        private char _textDelimiter = '"';


        #region Costructor
        public MosaicoParameterRule()
        {
            Name = "";
            Id = 0;
            UserRule = "";
            Rule = "";
            RuleError = RuleError.NESSUN_ERRORE;
        } 

        #endregion

        #region Public methods
        /// <summary>
        /// JSON round-trip copy. Only members marked JsonProperty carry over, while RuleError and
        /// Parameters' contents follow from serialization.
        /// </summary>
        public MosaicoParameterRule Copy()
        {
            string strMosaicoParameterRule = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<MosaicoParameterRule>(strMosaicoParameterRule);
        }
        
        /// <summary>
        /// Stores the display template and immediately rebuilds Rule and Parameters from it.
        /// Missing parameter names come back in parNamesNotAvailable.
        /// </summary>
        public void SetUserRule(string userRule, HashSet<ParameterItem> availableParameters, out List<string> parNamesNotAvailable)
        {
            UserRule = userRule;

            LoadRuleFromUserRule(availableParameters, out parNamesNotAvailable);
        }

        /// <summary>
        /// Translates UserRule into Rule by swapping each display name for its internal name. For
        /// example, Width"x"Height becomes Width_i"x"Height_i, given those internal names. The
        /// method returns true on every path, and failures show only through RuleError and
        /// parNamesNotAvailable.
        /// </summary>
        public bool LoadRuleFromUserRule(HashSet<ParameterItem> availableParameters, out List<string> parNamesNotAvailable)
        {
            parNamesNotAvailable = new List<string>();
            RuleError = RuleError.NESSUN_ERRORE;

            string resultValue = "";

            // An empty template is an error only when the rule targets something, such as
            // categories, families or all categories. Rule is then cleared, while Parameters keeps
            // its previous content.
            if (string.IsNullOrWhiteSpace(this.UserRule))
            {
                // Non è un errore un userRule vuoto perchè comunque è valido
                // E genera una rule vuota
                if (this.CategoryIds.Any() || this.FamilyNames.Any() || AllCategoryNames)
                    RuleError = RuleError.REGOLA_VUOTA;

                Rule = ""; 

                return true;
            }


            // Parameters is rebuilt from scratch, so it lists exactly the names found in this
            // template, in order, with repeats.
            Parameters.Clear();
            string[] splittedValue = UserRule.Split(_textDelimiter);
            bool isParameterValue = true;
            foreach (string str in splittedValue)
            {
                // Puts back the quote the Split removed. A leading text piece still gets its
                // opening quote, because text pieces always add one even when the result is empty.
                if(!string.IsNullOrEmpty(resultValue) || !isParameterValue)
                    resultValue += _textDelimiter;

                // An empty piece in a parameter slot, such as the one before a leading quote,
                // falls through to the text branch and adds nothing.
                if (isParameterValue && !string.IsNullOrEmpty(str)) // Parametro
                {
                    // carico dai parametri disponibili l'oggetto parametro con il nome corrispondente 
                    ParameterItem parameter = availableParameters.FirstOrDefault(item => item.DefinitionName == str.Trim());

                    // An unknown name is dropped from Rule and flagged, and the loop goes on so
                    // every missing name is reported.
                    if (parameter == null)
                    {
                        RuleError = RuleError.PARAMETRO_NON_DEFINITO;
                        parNamesNotAvailable.Add(str.Trim());
                        //Finisce nella RuleError
                    }
                    else
                    {
                        // The matched item from the caller's set is itself stamped and stored, not
                        // a copy of it.
                        parameter.MosaicoParameterId = MosaicoParameterId;
                        Parameters.Add(parameter);
                        resultValue += parameter.InternalDefinitionName;
                    }
                }
                else  // Testo
                    resultValue += str;

                isParameterValue = !isParameterValue;
            }

            Rule = resultValue;

            return true;
        }

        /// <summary>
        /// Reverse of LoadRuleFromUserRule: it maps internal names in Rule back to display names.
        /// Parameters is not rebuilt here.
        /// </summary>
        public bool LoadUserRuleFromRule(HashSet<ParameterItem> availableParameters, out List<string> parNamesNotAvailable)
        {
            parNamesNotAvailable = new List<string>();
            RuleError = RuleError.NESSUN_ERRORE;

            string resultValue = "";

            // As in LoadRuleFromUserRule, an empty Rule is flagged only when the rule targets
            // something, but UserRule is left untouched.
            if (string.IsNullOrWhiteSpace(this.Rule))
            {
                if (this.CategoryIds.Any() || this.FamilyNames.Any() || AllCategoryNames)
                    RuleError = RuleError.REGOLA_VUOTA;

                return true;
            }

            string[] splittedValue = Rule.Split(_textDelimiter);
            bool isParameterValue = true;
            foreach (string str in splittedValue)
            {
                if (!string.IsNullOrEmpty(resultValue) || !isParameterValue)
                    resultValue += _textDelimiter;

                if (isParameterValue && !string.IsNullOrEmpty(str)) // Parametro
                {
                    // carico dai parametri disponibili l'oggetto parametro con il nome corrispondente 
                    ParameterItem parameter = availableParameters.FirstOrDefault(item => item.InternalDefinitionName == str.Trim());

                    if (parameter == null)
                    {
                        RuleError = RuleError.PARAMETRO_NON_DEFINITO;
                        parNamesNotAvailable.Add(str.Trim());
                        //Finisce nella RuleError
                    }
                    else
                    {
                        resultValue += parameter.DefinitionName;
                    }
                }
                else  // Testo
                    resultValue += str;

                isParameterValue = !isParameterValue;
            }

            // La rule (internal) finisce nella UserRule
            if(RuleError == RuleError.NESSUN_ERRORE)
                UserRule = resultValue;

            return true;
        }

        /// <summary>
        /// Builds the value by walking Rule. Text pieces are copied without their quotes, and
        /// parameter pieces are replaced by the parameter's value, with several values joined by ";
        /// ". For example, W_i" x "H_i with values 120 and 80 gives "120 x 80". Pieces not found in
        /// Parameters contribute nothing. The result is trimmed, and the method returns true on
        /// every path.
        /// </summary>
        public bool CalculateValue(Element instanceElm, ElementType typeElm , out string value)
        {
            value = "";
            RuleError = RuleError.NESSUN_ERRORE;

            // Here an empty Rule is flagged as REGOLA_VUOTA whatever the rule targets, and the
            // value stays empty.
            if (string.IsNullOrWhiteSpace(this.Rule))
            {
                RuleError = RuleError.REGOLA_VUOTA;
                return true;
            }

            string[] splittedValue = this.Rule.Split(_textDelimiter);
            bool isParameterValue = true;
            foreach (string str in splittedValue)
            {
                if (isParameterValue)
                {
                    ParameterItem parItem = this.Parameters.FirstOrDefault(item => item.InternalDefinitionName == str.Trim());
                    if (parItem != null)
                    {
                        Element elm = instanceElm;
                        ElementType eType = typeElm;

                        IList<Parameter> elmParameters = new List<Parameter>();
                        IList<Parameter> typeParameters = new List<Parameter>();
                        // A non-empty ClassPropertyName redirects where parameters are read from.
                        // For the room cases, that source is the related room and its type instead
                        // of the element.
                        if (parItem.ClassPropertyName.Any())
                        {
                            if (parItem.ClassPropertyName == "((FamilyInstance)this).FromRoom")
                            {
                                // When the element is not a FamilyInstance, or has no such room,
                                // both lists stay empty and the piece yields no value.
                                if (instanceElm is FamilyInstance famInstance)
                                {
                                    elm = famInstance.Ext_GetFromRoom();
                                    if (elm != null)
                                        eType = CSGlobals.ActiveDocument.GetElement(elm.GetTypeId()) as ElementType;


                                    if (elm != null)
                                        elmParameters = elm.Ext_GetElementParameters();
                                    if (eType != null)
                                        typeParameters = eType.Ext_GetElementParameters();

                                }
                            }
                            else if (parItem.ClassPropertyName == "((FamilyInstance)this).ToRoom")
                            {
                                if (instanceElm is FamilyInstance famInstance)
                                {
                                    elm = famInstance.Ext_GetToRoom();

                                    if (elm != null)
                                        eType = CSGlobals.ActiveDocument.GetElement(elm.GetTypeId()) as ElementType;


                                    if (elm != null)
                                        elmParameters = elm.Ext_GetElementParameters();
                                    if (eType != null)
                                        typeParameters = eType.Ext_GetElementParameters();
                                }
                            }
                            else if (parItem.ClassPropertyName == "((FamilyInstance)this).Room")
                            {
                                if (instanceElm is FamilyInstance famInstance)
                                {
                                    elm = famInstance.Ext_GetRoom();
                                    if (elm != null)
                                        eType = CSGlobals.ActiveDocument.GetElement(elm.GetTypeId()) as ElementType;


                                    if (elm != null)
                                        elmParameters = elm.Ext_GetElementParameters();
                                    if (eType != null)
                                        typeParameters = eType.Ext_GetElementParameters();
                                }
                            }
                            else if (parItem.ClassPropertyName == "ElementId")
                            {
                                // The id is written straight into the value. The empty lists make
                                // the lookup below produce only a null, which is skipped, so the
                                // id is not repeated.
                                value += instanceElm.Id.Value;
                            }
                            else if (parItem.ClassPropertyName == "Material")
                            {
                                // Walks both the element's own materials and, with true, its paint
                                // materials. It keeps only parameters whose name, prefixed by
                                // "Materiale" and the delimiter, equals the item's DefinitionName,
                                // so one value can come from each material.
                                ICollection<ElementId> elmMaterialIds = instanceElm.GetMaterialIds(false);
                                foreach (ElementId elmMaterialId in elmMaterialIds)
                                {
                                    elm = CSGlobals.ActiveDocument.GetElement(elmMaterialId);
                                    if (elm == null)
                                        continue;

                                    IList<Parameter> pParameters = elm.Ext_GetElementParameters();

                                    foreach (Parameter pPar in pParameters)
                                        if ("Materiale" + ParameterItem.ClassPropertyNameDelimiter + pPar.Definition.Name == parItem.DefinitionName)
                                            elmParameters.Add(pPar);
                                }
                                ICollection<ElementId> elmMaterialIds_th = instanceElm.GetMaterialIds(true);
                                foreach (ElementId elmMaterialId in elmMaterialIds_th)
                                {
                                    elm = CSGlobals.ActiveDocument.GetElement(elmMaterialId);
                                    if (elm == null)
                                        continue;

                                    IList<Parameter> pParameters = elm.Ext_GetElementParameters();

                                    foreach (Parameter pPar in pParameters)
                                        if ("Materiale" + ParameterItem.ClassPropertyNameDelimiter + pPar.Definition.Name == parItem.DefinitionName)
                                            elmParameters.Add(pPar);
                                }
                                // Material values come only from the collected material
                                // parameters, never from the element's type.
                                typeParameters = new List<Parameter>();
                            }

                        }
                        else
                        {
                            elmParameters = instanceElm.Ext_GetElementParameters();
                            if (typeElm != null)
                                typeParameters = typeElm.Ext_GetElementParameters();
                        }

                        List<Parameter> parameters = new List<Parameter>();
                        if (parItem.IsBuiltIn())
                        {
                            if(parItem.ClassPropertyName == "Material")
                            {
                                foreach (Parameter pPar in elmParameters)
                                    if("Materiale" + ParameterItem.ClassPropertyNameDelimiter + pPar.Definition.Name == parItem.DefinitionName)
                                        parameters.Add(pPar);
                            }
                            else
                            {
                                // Built-in parameters are matched by BuiltInParameter id,
                                // non-built-in ones by definition name. A missing instance value,
                                // or one without a value, falls back to the same parameter on the
                                // type.
                                Parameter par = elmParameters.FirstOrDefault(p => p.Definition is InternalDefinition && parItem.BuiltInParam == (int)(p.Definition as InternalDefinition).BuiltInParameter );

                                if (typeParameters != null)
                                {
                                    if (par == null || !par.HasValue)
                                        par = typeParameters.FirstOrDefault(p => p.Definition is InternalDefinition && parItem.BuiltInParam == (int)(p.Definition as InternalDefinition).BuiltInParameter);
                                }

                                // A null is added when neither the instance nor the type has the
                                // parameter, and it is skipped when values are read.
                                parameters.Add(par);
                            }
                        }
                        else
                        {
                            if (parItem.ClassPropertyName == "Material")
                            {
                                foreach (Parameter pPar in elmParameters)
                                    if ("Materiale" + ParameterItem.ClassPropertyNameDelimiter + pPar.Definition.Name == parItem.DefinitionName)
                                        parameters.Add(pPar);
                            }
                            else
                            {
                                Parameter par = elmParameters.FirstOrDefault(p => p.Definition.Name == parItem.DefinitionName);

                                if (typeParameters != null)
                                {
                                    if (par == null || !par.HasValue)
                                        par = typeParameters.FirstOrDefault(p => p.Definition.Name == parItem.DefinitionName);
                                }

                                parameters.Add(par);
                            }
                        }

                        List<String> parValues = new List<string>();
                        foreach (Parameter par in parameters)
                        {
                            if (par == null)
                                continue;

                            string parValue = null;
                            //StorageType
                            //None = 0,
                            //Integer = 1,
                            //Double = 2,
                            //String = 3,
                            //ElementId = 4
                            switch (par.StorageType)
                            {
                                // Lookups below go through CSGlobals.ActiveDocument, not
                                // instanceElm.Document.
                                case StorageType.String:
                                    parValue = par.AsString();
                                    break;
                                case StorageType.Double:
                                        // AsValueString returns the number formatted with units,
                                        // not the raw internal double.
                                        parValue = par.AsValueString();
                                    break;
                                case StorageType.Integer:
                                    // The workset parameter stores a workset id as an integer, so
                                    // its workset name is shown instead of the number.
                                    if ((long)BuiltInParameter.ELEM_PARTITION_PARAM == parItem.BuiltInParam)
                                    {
                                        WorksetTable worksetTable = CSGlobals.ActiveDocument.GetWorksetTable();
                                        if (worksetTable != null)
                                        {
                                            Workset workSet = worksetTable.GetWorkset(new WorksetId(par.AsInteger()));
                                            if (workSet != null)
                                                parValue = workSet.Name;
                                        }
                                    }
                                    else
                                    {
                                        parValue = par.AsInteger().ToString();
                                    }
                                    break;
                                case StorageType.ElementId:
                                    {
                                        ElementId id = par.AsElementId();
                                        // The category parameter's ElementId value is a
                                        // BuiltInCategory number, not an element, so it is
                                        // resolved through the document's categories.
                                        if ((long)BuiltInParameter.ELEM_CATEGORY_PARAM_MT == parItem.BuiltInParam)
                                        {
                                            // Qui il parametro category essendo di tipo ElementId è di tipo StorageType.ElementId ma non è possibile recuperare l'elemento categoria
                                            // ma solo la categoria come enumeratore . In questo caso recuperiamo il nome della categoria in questo modo .
                                            Category cat = CSGlobals.ActiveDocument.Settings.Categories[(BuiltInCategory)id.Value];
                                            if (cat != null)
                                                parValue = cat.Name;
                                        }
                                        else
                                        { 

                                            Element valueElm = CSGlobals.ActiveDocument.GetElement(id);
                                            if (valueElm != null)
                                                parValue = valueElm.Name;
                                        }

                                    }
                                    break;
                                default:
                                    break;
                            }

                            // A parameter that yields no text still adds a null entry, which
                            // String.Join renders as an empty string between separators.
                            parValues.Add(parValue);
                        }

                        if (parValues.Count > 0)
                            value += String.Join("; ", parValues);
                    }
                }
                else
                    value += str;

                isParameterValue = !isParameterValue;
            }

            // Trimming removes only spaces at the ends, such as those left by literal text at the
            // start or end of the template.
            value = value.Trim();
            return true;
        }
        #endregion
    }

}
