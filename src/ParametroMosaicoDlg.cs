/*
 * Edits one MosaicoParameter inside Revit: its name, its project-parameter flag and a list of
 * rules, where each rule ties a text expression to chosen model categories or families. The static
 * LoadTypes has to run first, because it scans the active document and fills the shared caches
 * TypesByCategory, SampleElements and SampleNoTypeElements that every other part of the dialog
 * reads. Selecting a rule in listViewRules saves the rule being left and then loads the new one
 * into the tree, the rule text and the parameter list. Each tick in the tree re-saves the rule and
 * recolours it through ShowRuleErrors. The parameters offered for a rule are those shared by every
 * chosen family: the first sample fills a set and each later sample removes what it lacks.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
#endregion

namespace ReviLink2k25n
{
    /// <summary>
    /// The hand-written logic and the designer-generated InitializeComponent share this one class,
    /// which is why the control fields are declared at its end.
    /// </summary>
    public class ParametroMosaicoDlg : Form
    {
        /*
         Nella dichiarazione della regola ci sono delle tipologie di dichiarazioni:
        
        -dichiarazione normale: l'unico prerequisito è che il paramero esista, in generale
                                il controllo può essere fatto sia sul parametro dell'istanza
                                sia sul parametro del type.
        
        -dichiarazione builder property: stesso discorso delle normali definizioni ma deve
                                         partire da this. (function member di FamilyInstance)
                                         e ha a disposizione anche le property di Material.
        
        -dichiarazione builder builtinparameter: devono esistere entrambi i parametri (name
                                                 e builtinparameter
        
        Nella lista dei disponibili compaiono tutti i parametri di istanza e di type presenti nelle famiglie
        dichiarate seguiti dalle builder property di FamilyInstance e da quelle di Material (considerando anche Thermal material)
        
        in treeviewFamilies ci sono due colori:
        1) Nero -> gli elementi hanno un elemento nella lista dei parametri disponibile
        2) Rosso -> nessun composizione di elementi nell'albero ha un elemento nella lista dei parametri disponibili  
         */

        #region Variabili membro e Proprietà

        private HashSet<ParameterItem> _currentRuleAvailableInstanceParameters;
        /// <summary>
        /// Instance and type parameters common to the nodes ticked in the tree, rebuilt by
        /// LoadCurrentRuleAvailableParameters. Null means no ticked node has contributed yet; an
        /// empty set means the ticked nodes have nothing in common.
        /// </summary>
        private HashSet<ParameterItem> _currentRuleAvailableTypeParameters;

        /// <summary>
        /// Must be assigned before the form loads, since Load reads Name, IsProjectParameter and
        /// Rules at once. Rule objects are changed in place as the user moves between rules, while
        /// Name and IsProjectParameter are written back only by OK.
        /// </summary>
        public MosaicoParameter MosaicoParameter { get; set; }

        /// <summary>
        /// Families the current rule may still tick, filled by LoadTreeViewFamilies and checked by
        /// IsFamilyNodeReadOnly during BeforeCheck. A family claimed by another rule is left out.
        /// </summary>
        private HashSet<string> _currentRuleAvailableFamilies = new HashSet<string>(); //Chiave = nome della famiglia
        /// <summary>
        /// Category keys have the same format as the TypesByCategory keys and match the tree node
        /// Name; only categories where neither the category nor any of its families is claimed
        /// elsewhere are kept.
        /// </summary>
        private HashSet<string> _currentRuleAvailableCategories = new HashSet<string>(); //Chiave = id della categoria
        /// <summary>
        /// Matches both MosaicoParameterRule.Id and the Tag of the rule's row in listViewRules;
        /// while it is negative, EnableControls hides panelRule.
        /// </summary>
        private int _currentRuleId = -1; //-1 = no regole, 0 = prima regola, 1 seconda regola .....


        /// <summary>
        /// Category id (ElementId value as a string) mapped to the ElementTypes of the visible
        /// instances in that category. A null value marks a category whose instances have no type;
        /// in that case SampleNoTypeElements holds its sample. The field is static, so all dialog
        /// instances and the static helpers share it.
        /// </summary>
        public static Dictionary<string, HashSet<Element>> TypesByCategory { get; set; }
        /// <summary>
        /// Keyed by type id. Each entry holds one instance of that type plus the rooms found for
        /// it, so instance and room parameters can be read from a real element.
        /// </summary>
        public static Dictionary<ElementId, SampleElement> SampleElements { get; set; }
        /// <summary>
        /// Contains only the categories that TypesByCategory maps to null; LoadTypes adds both
        /// entries together, so a null category always has a sample here.
        /// </summary>
        public static Dictionary<string, SampleElement> SampleNoTypeElements { get; set; }


        #endregion

        #region Costruttori

        /// <summary>
        /// Costruttore pubblico
        /// </summary>
        public ParametroMosaicoDlg()
        {
            InitializeComponent();
            listViewRules.Columns[0].Width = -2; //doppio click col mouse sul bordo del titolo colonna ridimensiona automaticamente la colonna che estende fino al bordo del control
            // The parameter list's single column gets the same fill-to-edge width.
            listViewParameters.Columns[0].Width = -2;
        }

        #endregion

        #region Gestione eventi del form

        /// <summary>
        /// Render iniziale del form
        /// </summary>
       
        private void ParametroMosaicoDlg_Load(object sender, EventArgs e)
        {
            // Loads the data first, because selecting the first rule row raises
            // listViewRules_ItemSelectionChanged, which sets _currentRuleId; EnableControls then
            // reads that id.
            LoadMosaicoParameter();
            EnableControls();
            AdjustLayout(); //sistema le dimensioni dei controlli in base alla dimensione della finestra.
            /*Non funziona il metodo (.Dock e .Anchor) di winforms standard 
              perchè i controlli vengono disegnati in modo trasparente dall'host (Revit)*/
        }

       
        #endregion


        #region Caricamento dati

        /// <summary>
        /// Caricamento form
        /// </summary>
        private void LoadMosaicoParameter()
        {
            // Only the name and the flag are copied here; the rules reach the UI through the rule
            // list and its selection handler.
            textBoxMosParName.Text = MosaicoParameter.Name;
            checkBoxIsProjectParameter.Checked = MosaicoParameter.IsProjectParameter;
            // Besides filling the list, this adds an empty rule when there are none and selects a
            // row, which loads that rule's panel.
            LoadListViewRules();

        }
        /*
         In caricamento è necessario (per l'opzione AllCategoryNames = true) trovare qualche 
        parametro valido in almento una categoria anche se il tipo è vuoto. 
         */
        public static void LoadTypes_old()
        {
            // Collects every BuiltInCategory whose Category in the active document is a model
            // category; categories missing from the document or of other types are skipped.
            List<BuiltInCategory> categories = new List<BuiltInCategory>();
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                Category cat = null;
                // get_Item can throw for some enum values, so each lookup is guarded and a failing
                // one is simply skipped.
                try
                {
                    cat = CSGlobals.ActiveDocument.Settings.Categories.get_Item(bic);
                    if (cat != null && cat.CategoryType == CategoryType.Model)
                    {
                        categories.Add(bic);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }


            //Carica tutte le famiglie raggruppandole per categoria
            FilteredElementCollector elemCollTypes = new FilteredElementCollector(CSGlobals.ActiveDocument)
                                             .WherePasses(new ElementIsElementTypeFilter(true))
                                             .WherePasses(new ElementMulticategoryFilter(categories));


            // elemCollTypes holds instances, because the type filter is inverted. Each instance is
            // mapped to its type, so the sets hold the distinct types in use, grouped by category
            // id.
            TypesByCategory = elemCollTypes.Select(item => CSGlobals.ActiveDocument.GetElement(item.GetTypeId()))
                                           .Where(item => item != null && item is ElementType && item.Category != null)
                                           .GroupBy(item => item.Category.Id.Value.ToString())
                                           .ToDictionary(item => item.Key, item => new HashSet<Element>(item));

            //Carica tutte le famiglie senza tipo raggruppandole per categoria
            //le famiglie senza tipo si possono inserire nella tabella dei parametri ma dovrebbero 
            //essere controllati solo se l'opzione AllCategoryNames = true

            Dictionary<string, HashSet<Element>> noTypesByCategory =
                    new FilteredElementCollector(CSGlobals.ActiveDocument)
                                             .WherePasses(new ElementMulticategoryFilter(categories))
                                             .Where(item => { 
                                                 // Keeps only visible instances with no type (null or
                                                 // InvalidElementId). Type elements and hidden
                                                 // elements are excluded first.
                                                 if (item is ElementType) return false;
                                                 ElementId typeId = item.GetTypeId();
                                                 if (!item.Ext_IsVisibleByUser()) return false;                //no elementi nascosti all'utente
                                                 if (typeId == null) return true;
                                                 if (typeId == ElementId.InvalidElementId) return true;
                                                 return false;
                                            })
                                            .GroupBy(item => item.Category.Id.Value.ToString())
                                            .ToDictionary(item => item.Key, item => new HashSet<Element>(item));



            //le famiglie senza tipo vengono aggiunte in TypesByCategory associate al valore null
            SampleNoTypeElements = new Dictionary<string, SampleElement>();
            // A category gets a null placeholder only when none of its instances has a type;
            // categories that already have types keep them, and their untyped instances get no
            // sample.
            foreach (string catId in noTypesByCategory.Keys)
            {
                if (!TypesByCategory.ContainsKey(catId))
                {
                    TypesByCategory.Add(catId, null);
                    // The first untyped instance of the category is the sample whose parameters
                    // stand for the whole category.
                    SampleNoTypeElements.Add(catId, new SampleElement() { Elemento = noTypesByCategory[catId].First() });
                }
            }


            //carica un elemento campione per ogni tipo insieme ai locali a cui è associato
            SampleElements = elemCollTypes.GroupBy(item => item.GetTypeId())
                                          .ToDictionary(g => g.Key, g =>
                                          {
                                              // One sample per type id, made from the first
                                              // instance of the group; rooms are only looked up
                                              // for FamilyInstance samples.
                                              SampleElement res = new SampleElement();
                                              res.Elemento = g.FirstOrDefault();
                                              FamilyInstance fi = res.Elemento as FamilyInstance;

                                              if (fi != null && fi.Category != null)
                                              {
                                                  long catId = fi.Category.Id.Value;
                                                  // Duct terminals and their linings carry a from-room
                                                  // and a to-room instead of a single room, so they
                                                  // take both room parameter sets.
                                                  if (catId == (long)BuiltInCategory.OST_DuctTerminal || catId == (long)BuiltInCategory.OST_DuctTerminalLining)
                                                  {
                                                      // per i diffusori prendo sempre la caratteristica termica presente nel locale in cui si trova il from
                                                      var froms = g.Select(el =>
                                                      {
                                                          // Tries every instance of the group in turn; an
                                                          // exception from the room lookup is turned into null
                                                          // so that later instances are still tried.
                                                          FamilyInstance fiel = el as FamilyInstance;
                                                          Room froom = null;
                                                          try
                                                          {
                                                              froom = fiel.Ext_GetFromRoom();
                                                          }
                                                          catch (Exception)
                                                          {
                                                              return null;
                                                          }
                                                          return froom;

                                                      });
                                                      // The first instance whose lookup succeeded with a
                                                      // non-null room provides FromRoom; if none does,
                                                      // FromRoom stays null.
                                                      res.FromRoom = froms.FirstOrDefault(r => r != null);
                                                      var tos = g.Select(el =>
                                                      {
                                                          FamilyInstance fiel = el as FamilyInstance;
                                                          Room toRoom = null;
                                                          try
                                                          {
                                                              toRoom = fiel.Ext_GetToRoom();
                                                          }
                                                          catch (Exception)
                                                          {
                                                              return null;
                                                          }
                                                          return toRoom;

                                                      });
                                                      // Same scan for the to-room, so FromRoom and ToRoom
                                                      // may come from different instances of the same
                                                      // type.
                                                      res.ToRoom = tos.FirstOrDefault(r => r != null);
                                                  }
                                                  else
                                                  {
                                                      // Other family instances use a single room, found
                                                      // with the same first-success scan.
                                                      var rooms = g.Select(el =>
                                                      {
                                                          FamilyInstance fiel = el as FamilyInstance;
                                                          Room room = null;
                                                          try
                                                          {
                                                              room = fiel.Ext_GetRoom();
                                                          }
                                                          catch (Exception)
                                                          {
                                                              return null;
                                                          }
                                                          return room;

                                                      });
                                                      // Room stays null when no instance of the type
                                                      // resolves to a room.
                                                      res.Room = rooms.FirstOrDefault(r => r != null);
                                                  }
                                              }

                                              return res;
                                          });
        }

        /// <summary>
        /// Builds the three static caches from CSGlobals.ActiveDocument in one pass over visible,
        /// non-type model instances. Every reader of these caches in the class expects them to have
        /// been built by a call like this before the dialog is used.
        /// </summary>
        public static void LoadTypes()
        {
            //1) Raccolgo tutte le categorie supportate (tutte le categorie model)
            List<BuiltInCategory> categories = new List<BuiltInCategory>();
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                // Categories whose lookup throws are skipped silently by the empty catch.
                try
                {
                    Category cat = CSGlobals.ActiveDocument.Settings.Categories.get_Item(bic);
                    if (cat != null && cat.CategoryType == CategoryType.Model)
                        categories.Add(bic);
                }
                catch { }
            }

            // 2) Raccolgo tutti gli elementi che soddisfano le categorie definite in precedenza (solo istanze)
            List<Element> elementsCollected = new FilteredElementCollector(CSGlobals.ActiveDocument)
                                            .WherePasses(new ElementMulticategoryFilter(categories))
                                            .ToElements()
                                            .Where(e => !(e is ElementType) && e.Category != null && e.Ext_IsVisibleByUser())
                                            .ToList();

            // 3) Preparo la collezione di SampleElements associandogli gli eventuali vani a cui sono associati
            SampleElements = elementsCollected.GroupBy(item => item.GetTypeId())
                                          .ToDictionary(g => g.Key, g =>
                                          {
                                              // Rooms come from the first instance of the group
                                              // only, and exceptions from the Ext_ room lookups
                                              // are not caught here. Untyped instances all share
                                              // the InvalidElementId key.
                                              SampleElement res = new SampleElement();
                                              res.Elemento = g.FirstOrDefault();

                                              // Room data is only collected for FamilyInstance
                                              // samples that have a category; other elements keep
                                              // null rooms.
                                              if (res.Elemento is FamilyInstance fi && fi.Category != null)
                                              {
                                                  long catId = fi.Category.Id.Value;
                                                  // Duct terminals and linings get both FromRoom and
                                                  // ToRoom; every other family instance gets Room.
                                                  if (catId == (long)BuiltInCategory.OST_DuctTerminal || catId == (long)BuiltInCategory.OST_DuctTerminalLining)
                                                  {
                                                      res.FromRoom = fi.Ext_GetFromRoom();
                                                      res.ToRoom = fi.Ext_GetToRoom();
                                                  }
                                                  else
                                                  {
                                                      res.Room = fi.Ext_GetRoom();
                                                  }
                                              }

                                              // The ElementType values in TypesByCategory are
                                              // later resolved through SampleElements by type id.
                                              // Both come from the same instance list, so every
                                              // type listed in TypesByCategory has a sample.
                                              return res;
                                          });
            // 4) Creo il Dictionary da utilizzare nel TreeView delle Categorie
            TypesByCategory = elementsCollected.Select(item => CSGlobals.ActiveDocument.GetElement(item.GetTypeId()))
                                           .Where(item => item != null && item is ElementType && item.Category != null)
                                           .GroupBy(item => item.Category.Id.Value.ToString())
                                           .ToDictionary(item => item.Key, item => new HashSet<Element>(item));

            //5) Carico tutte le categorie e famiglie senza tipo per la visione dei parametri
            Dictionary<string, HashSet<Element>> noTypesByCategory = elementsCollected
                                            .Where(item => item.GetTypeId() == null || item.GetTypeId() == ElementId.InvalidElementId)
                                            .GroupBy(item => item.Category.Id.Value.ToString())
                                            .ToDictionary(g => g.Key, g => new HashSet<Element>(g));

            // 6) Merge dei due (TypesByCategory e noTypesByCategory)
            SampleNoTypeElements = new Dictionary<string, SampleElement>();
            // Example: if "Mobili" has typed instances and also untyped ones, it keeps its types
            // and gets no untyped sample. If "Modelli generici" has only untyped instances, it
            // maps to null and its first instance becomes the sample.
            foreach (string catId in noTypesByCategory.Keys)
            {
                if (!TypesByCategory.ContainsKey(catId))
                {
                    // The indexer is used for the null placeholder, so a repeated key would
                    // overwrite instead of throwing.
                    TypesByCategory[catId] = null; // segnaposto per categorie senza type
                    // Only the first untyped instance is sampled, so one element stands for the
                    // whole category's instance parameters.
                    SampleNoTypeElements[catId] = new SampleElement()
                    {
                        Elemento = noTypesByCategory[catId].First()
                    };
                }
            }


        }

        /// <summary>
        /// Caricamento (popolamento diretto) di treeViewFamilies
        /// </summary>
        /// <param name="ruleId"></param>
        private void LoadTreeViewFamilies(int ruleId)
        {
            // Rebuilds the tree for one rule and the two availability sets that BeforeCheck
            // consults; an unknown ruleId leaves the tree untouched.
            MosaicoParameterRule rule = MosaicoParameter.Rules.FirstOrDefault(item => item.Id == ruleId);
            if (rule == null) return;

            //calcola i parametri dell'istanza e del type delle regole correnti e aggiorna rule
            List<string> invalidParameters;
            // Re-reads the rule's user text against the parameters now available, so the stored
            // rule matches the current document; the list of invalid names is not used here.
            rule.LoadRuleFromUserRule(GetRuleAvailableParameters(ruleId, MosaicoParameter), out invalidParameters);


            //calcola gli elementi definiti in MosParName in altre regole e le categorie e le famiglie di quegli elementi
            //queste informazioni saranno utilizzate per non dare la possibilità all'utente di 
            //includere in altre regole gli stessi elementi
            IEnumerable<MosaicoParameterRule> otherMosParRules = MosaicoParameter.Rules.Where(item => item.Id != _currentRuleId);
            // These queries compare against _currentRuleId, not ruleId. They are deferred, so
            // every Contains below re-runs them over the other rules.
            bool existsAllCategoryNames = otherMosParRules.Any(item => item.AllCategoryNames);
            IEnumerable<string> existingCategoryIds = otherMosParRules.SelectMany(item => item.CategoryIds);
            // Both availability sets are cleared before the loop so that nodes from the previous
            // rule do not stay selectable.
            _currentRuleAvailableCategories.Clear();
            IEnumerable<string> existingMosParRuleFamilies = otherMosParRules.SelectMany(item => item.FamilyNames);
            _currentRuleAvailableFamilies.Clear();

            //compila treeViewFamilies da "TypesByCategory"
            //Note:
            //Il raggruppamento per categoria di TypesByCategory contiene anche la seguente info: se il tipo associato alla categoria è null vuol dire
            //che la categoria non ha tipi definiti, quindi il tipo non può essere selezionato in treeViewFamiles
            treeViewFamilies.Nodes.Clear();
            // The tree's base font is made bold as the default; family nodes then get an explicit
            // regular font, and category nodes get bold or regular by state.
            treeViewFamilies.Font = new Font(treeViewFamilies.Font, FontStyle.Bold);//default
            foreach (string categoryId in TypesByCategory.Keys)
            {
                // Keys are the category id values written as strings by LoadTypes, parsed back
                // here to get the Category for the node text. The node Name keeps the id, which
                // SaveRule and ShowRuleErrors use as the key.
                Category cat = Category.GetCategory(CSGlobals.ActiveDocument, new ElementId(Int32.Parse(categoryId)));
                TreeNode categoryNode = new TreeNode(cat.Name);
                categoryNode.Name = cat.Id.Value.ToString();
                // Returns null for categories without types, which then get no family children.
                Dictionary<string, HashSet<Element>> typesByFamily = GetFamiliesByCategory(categoryId);

                // enable decides whether the category itself can be ticked. enableChildren turns
                // false as soon as one of its families is unavailable, which also blocks the
                // category.
                bool enable = true, enableChildren = true;
                bool anyChildChecked = false;
                if (existsAllCategoryNames || checkBoxAllCategories.Checked || existingCategoryIds.Contains(categoryId)) enable = false; //se esiste un'altra regola su AllCategoryNames oppure se esiste un'altra regola sulla stessa categoria allora non è possibile scegliere una categoria diversa
                if (typesByFamily != null)
                {
                    
                    foreach (string family in typesByFamily.Keys)  //categoria con tipi
                    {
                        TreeNode famNode = new TreeNode(family);
                        famNode.Name = family;
                        // The Tag carries the family's types; LoadCurrentRuleAvailableParameters
                        // and ShowRuleErrors pass it to the parameter collectors.
                        famNode.Tag = typesByFamily[family];
                        famNode.NodeFont = TreeViewFamiliesItemFont(false);

                        // Checked state is set before the node joins the tree, so BeforeCheck and
                        // AfterCheck do not fire while the tree loads.
                        if (rule.FamilyNames.Contains(family))
                        {
                            anyChildChecked = true;
                            famNode.Checked = true;
                        }
                        // A family is selectable only if no other rule names it and its category
                        // is not blocked; otherwise it is shaded with ControlLight.
                        if (!existingMosParRuleFamilies.Contains(family) && enable)
                        {
                            _currentRuleAvailableFamilies.Add(family);
                            famNode.BackColor = TreeViewFamiliesItemBackColor(true);
                        }
                        else
                        {
                            enableChildren = false;
                            famNode.BackColor = TreeViewFamiliesItemBackColor(false);
                        }

                        categoryNode.Nodes.Add(famNode);
                    }
                } 
                // With the all-categories box ticked, every category shows as checked whatever the
                // rule stores.
                if (rule.CategoryIds.Contains(categoryId) || checkBoxAllCategories.Checked) categoryNode.Checked = true;

                
                // Example: a category with families A and B where the rule names only B shows A
                // regular and the category bold, marking that a child is ticked.
                categoryNode.NodeFont = TreeViewFamiliesItemFont(anyChildChecked);


                // Example: if another rule already uses family B, enableChildren is false, so the
                // whole category is shaded and cannot be ticked, while family A stays selectable.
                if (enable && enableChildren)
                {
                    _currentRuleAvailableCategories.Add(categoryId);
                    categoryNode.BackColor = TreeViewFamiliesItemBackColor(true);
                }
                else
                {
                    categoryNode.BackColor = TreeViewFamiliesItemBackColor(false);
                }

                treeViewFamilies.Nodes.Add(categoryNode);
            }


            //Ordinamento categorie e famiglie.
            treeViewFamilies.Sort();
        }



        /// <summary>
        /// Colore del TreeViewItem
        /// </summary>
        /// <param name="available"></param>
        /// <returns></returns>
        private Color TreeViewFamiliesItemBackColor(bool available)
        {
            // ControlLight shading marks nodes the current rule cannot claim; Window is the normal
            // background.
            if (!available)
            {
                return SystemColors.ControlLight; //categorie/famiglia: il colore corrente indica che le forme sono registrati già in un'altra regola
            }
            return SystemColors.Window;
        }

        /// <summary>
        /// Colore della scrittura dell'dell'item
        /// </summary>
        /// <param name="valid"></param>
        /// <returns></returns>
        private Color TreeViewFamiliesItemForeColor(bool valid)
        {
            // Red marks a ticked node that cannot supply the rule's missing parameters; black is
            // used otherwise.
            if (!valid)
            {
                return Color.Red;
            }
            return Color.Black;
        }
        /// <summary>
        /// Font dell'item
        /// </summary>
        /// <param name="anyChildChecked"></param>
        /// <returns></returns>
        private Font TreeViewFamiliesItemFont(bool anyChildChecked)
        {
            // A new Font is made on each call, built from the tree font with only the style
            // changed.
            if (anyChildChecked)
            {
                return new Font(treeViewFamilies.Font, FontStyle.Bold);
            }
            return new Font(treeViewFamilies.Font, FontStyle.Regular);

        }


        /// <summary>
        /// Funzione che calcola come risultato i parametri istanza e type disponibili per la regola corrente
        /// </summary>
        private void LoadCurrentRuleAvailableParameters()
        {
            // Both sets start null so that the first contributing node fills them and later nodes
            // only narrow them.
            _currentRuleAvailableInstanceParameters = _currentRuleAvailableTypeParameters = null;

            // A ticked category contributes all of its families; an unticked category contributes
            // only its ticked families. This mirrors how SaveRule stores categories and families.
            foreach (TreeNode catItem in treeViewFamilies.Nodes)
            {
                if (catItem.Checked)
                {
                    Dictionary<string, HashSet<Element>> typesByFamily = GetFamiliesByCategory(catItem.Name);
                    // A category without types supplies only its untyped sample's instance
                    // parameters, so no type parameters come from it.
                    if (typesByFamily == null)
                    {
                        GetInstanceParameters(catItem.Name, ref _currentRuleAvailableInstanceParameters);
                    }
                    else
                    {
                        foreach (string famName in typesByFamily.Keys)
                        {
                            HashSet<Element> types = typesByFamily[famName];
                            // Each family is represented by its first type. For that type the call
                            // reads type parameters, and the next call reads instance parameters
                            // from the type's sample instance.
                            GetTypeParameters(types, ref _currentRuleAvailableTypeParameters);
                            GetInstanceParameters(types, ref _currentRuleAvailableInstanceParameters);
                        }
                    }
                }
                else
                {
                    foreach (TreeNode famItem in catItem.Nodes)
                    {
                        if (famItem.Checked)
                        {
                            // The Tag of a family node is the HashSet of types that
                            // LoadTreeViewFamilies stored there.
                            GetTypeParameters(famItem.Tag as HashSet<Element>, ref _currentRuleAvailableTypeParameters);
                            GetInstanceParameters(famItem.Tag as HashSet<Element>, ref _currentRuleAvailableInstanceParameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Funzione che riceve una categoria e restituisce un dictionary raggruppato per famiglia
        /// </summary>
        /// <param name="catId"></param>
        /// <returns></returns>
        private static Dictionary<string, HashSet<Element>> GetFamiliesByCategory(string catId)
        {
            // Groups the category's types by FamilyName each time it is called. It returns null
            // for a category that is missing or has no types, and callers read null as meaning
            // there are no types.
            if (TypesByCategory.ContainsKey(catId) && TypesByCategory[catId] != null)
            {
                return TypesByCategory[catId].GroupBy(item => (item as ElementType).FamilyName)
                                                 .ToDictionary(item => item.Key,
                                                               item => new HashSet<Element>(item));
            }
            return null;
        }

        #endregion

        #region Funzioni statiche di utilità generale


        /// <summary>
        /// Calcola l'elenco dei parametri disponibili in base alle caegorie/famiglie della regola
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="mpar"></param>
        /// <returns></returns>
        public static HashSet<ParameterItem> GetRuleAvailableParameters(int ruleId, MosaicoParameter mpar)
        {
            // An unknown rule yields an empty set, so none of its parameters count as available.
            MosaicoParameterRule currentRule = mpar.Rules.FirstOrDefault(item => item.Id == ruleId);
            if (currentRule == null) return new HashSet<ParameterItem>(new ParameterItemEqualityComparer(true));

            //calcola l'unione dei parametri di istanza disponibili nelle famiglie corrente delle regole
            HashSet<ParameterItem> instanceParameters = null;
            //calcola l'unione dei parametri di type disponibili nelle famiglie corrente delle regole
            HashSet<ParameterItem> typeParameters = null;
            // The two sets start null; the first family or untyped category visited fills them,
            // and each later one removes the entries it lacks. Example: a family with {Altezza,
            // Larghezza} followed by one with {Altezza} leaves {Altezza}.
            foreach (string catId in TypesByCategory.Keys)
            {
                // With AllCategoryNames every cached category takes part, so the result is what
                // every model category in use has in common.
                if (currentRule.CategoryIds.Contains(catId) || currentRule.AllCategoryNames)
                {
                    Dictionary<string, HashSet<Element>> typesByFamily = GetFamiliesByCategory(catId);
                    if (typesByFamily == null)
                    {
                        GetInstanceParameters(catId, ref instanceParameters);
                    }
                    else
                    {
                        foreach (string famName in typesByFamily.Keys)
                        {
                            HashSet<Element> types = typesByFamily[famName];
                            GetTypeParameters(types, ref typeParameters);
                            GetInstanceParameters(types, ref instanceParameters);
                        }
                    }
                }
                else
                {
                    // Categories the rule does not name still count for each family the rule names
                    // directly.
                    Dictionary<string, HashSet<Element>> typesByFamily = GetFamiliesByCategory(catId);
                    if (typesByFamily != null)
                    {
                        foreach (string famName in typesByFamily.Keys)
                        {
                            if (currentRule.FamilyNames.Contains(famName))
                            {
                                HashSet<Element> types = typesByFamily[famName];
                                GetTypeParameters(types, ref typeParameters);
                                GetInstanceParameters(types, ref instanceParameters);
                            }
                        }
                    }
                }
            }


            //il risultato è l'unione tra i parametri dell'istanza e del type
            HashSet<ParameterItem> parameters = new HashSet<ParameterItem>(new ParameterItemEqualityComparer(true));
            // Instance and type sets are narrowed separately and merged only at the end, so a name
            // that appears as an instance parameter in one family and a type parameter in another
            // is not pruned by that difference.
            if (instanceParameters != null) parameters.UnionWith(instanceParameters);
            if (typeParameters != null) parameters.UnionWith(typeParameters);

            return parameters;
        }


        /// <summary>
        /// Raccolta dei parametri di famiglia
        /// </summary>
        /// <param name="catId"></param>
        /// <param name="instanceParameters"></param>
        private static void GetInstanceParameters(string catId, ref HashSet<ParameterItem> instanceParameters)
        {
            // Only valid for categories that LoadTypes mapped to null, because only those have an
            // entry in SampleNoTypeElements.
            GetInstanceParameters(SampleNoTypeElements[catId], ref instanceParameters);
        }

        /// <summary>
        /// Raccolta dei parametri di famiglia
        /// </summary>
        /// <param name="types"></param>
        /// <param name="instanceParameters"></param>
        private static void GetInstanceParameters(HashSet<Element> types, ref HashSet<ParameterItem> instanceParameters)
        {
            // The first type in the set stands for the whole family; an empty set or a non-type
            // element leaves the parameters as they are.
            ElementType type = types.FirstOrDefault() as ElementType;
            if (type == null) return;
            // Each type in TypesByCategory came from a collected instance, so SampleElements has
            // an entry for its id.
            GetInstanceParameters(SampleElements[type.Id], ref instanceParameters);
        }

        /// <summary>
        /// Raccolta dei parametri di famiglia
        /// </summary>
        /// <param name="sampleEl"></param>
        /// <param name="instanceParameters"></param>
        private static void GetInstanceParameters(SampleElement sampleEl, ref HashSet<ParameterItem> instanceParameters)
        {
            // With no sample element an existing set is emptied, so the intersection becomes
            // empty; a null set stays null.
            if (sampleEl.Elemento == null)
            {
                if (instanceParameters != null) instanceParameters.Clear();
                return;
            }

            //Recupero i parametri di istanza dell'elemento
            IList<Parameter> instancePars = sampleEl.Elemento.Ext_GetElementParameters();

            //Recupero i parametri di istanza che sono anche parametri di room solo per FamilyInstance immaginando
            //che sia l'unico modo per recuperare anche i parametri di room, è una soluzione temporanea in quanto 
            //quello che a me serve è il parametro di room per la famiglia di scambio termico collegata.
            IList<Parameter> fromRoomPars = new List<Parameter>();
            if (sampleEl.FromRoom != null)
            {
                fromRoomPars = sampleEl.FromRoom.Ext_GetElementParameters();
            }
            IList<Parameter> toRoomPars = new List<Parameter>();
            if (sampleEl.ToRoom != null)
            {
                toRoomPars = sampleEl.ToRoom.Ext_GetElementParameters();
            }
            IList<Parameter> roomPars = new List<Parameter>();
            if (sampleEl.Room != null)
            {
                roomPars = sampleEl.Room.Ext_GetElementParameters();
            }

            //Recupero i parametrio del materiale principale (se non esiste prendo il materiale di taglio)
            IList<Parameter> materialPars = new List<Parameter>();
            // GetMaterialIds(false) lists the element's non-paint materials and FirstOrDefault
            // takes the first one; if there is none, the paint materials from GetMaterialIds(true)
            // are tried.
            ElementId matId = sampleEl.Elemento.GetMaterialIds(false).FirstOrDefault();
            if (matId != null)
            {
                Material mat = CSGlobals.ActiveDocument.GetElement(matId) as Material;
                materialPars = mat.Ext_GetElementParameters();
            }
            else
            {
                matId = sampleEl.Elemento.GetMaterialIds(true).FirstOrDefault();
                if (matId != null)
                {
                    Material mat = CSGlobals.ActiveDocument.GetElement(matId) as Material;
                    materialPars = mat.Ext_GetElementParameters();
                }
            }

            // A null set means this is the first sample seen, so every usable parameter is added;
            // otherwise the branch at the end removes entries this sample lacks.
            if (instanceParameters == null)
            {
                instanceParameters = new HashSet<ParameterItem>(new ParameterItemEqualityComparer(true));

                //Instance Parameters
                //Aggiungo i parametri di istanza
                foreach (Parameter par in instancePars)
                {
                    // Parameters with StorageType.None carry no value and are never offered.
                    if (par.StorageType != StorageType.None)
                    {
                        // Built-in parameters keep their BuiltInParameter value so later samples
                        // can match them by id; other items get -1 and are matched by name.
                        InternalDefinition idef = par.Definition as InternalDefinition;
                        if (idef != null)
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = par.Definition.Name,
                                BuiltInParam = (int)idef.BuiltInParameter,
                                ClassPropertyName = ""
                            });
                        }
                        else
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = par.Definition.Name,
                                BuiltInParam = -1,
                                ClassPropertyName = ""
                            });
                        }
                    }
                }
                //Instance Parameters "a locale"
                string str = "Da locale";
                foreach (Parameter par in fromRoomPars)
                {
                    if (par.StorageType != StorageType.None)
                    {
                        InternalDefinition idef = par.Definition as InternalDefinition;
                        if (idef != null)
                        {
                            // ClassPropertyName holds the expression for the room property the
                            // value is read from; the pruning branch uses it to choose which
                            // room's parameters to compare.
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = str + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name, //con la stringa str distinguo parametri di stanza collegata 
                                                                                                                       //da parametri caratteristici della stanza collegata stessa
                                BuiltInParam = (int)idef.BuiltInParameter,
                                ClassPropertyName = "((FamilyInstance)this).FromRoom"
                            });
                        }
                        else
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = str + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name,
                                BuiltInParam = -1,
                                ClassPropertyName = "((FamilyInstance)this).FromRoom"
                            });
                        }
                    }
                }
                // The same prefix scheme for the to-room uses "A locale" and the ToRoom
                // expression.
                str = "A locale";
                foreach (Parameter par in toRoomPars)
                {
                    if (par.StorageType != StorageType.None)
                    {
                        InternalDefinition idef = par.Definition as InternalDefinition;
                        if (idef != null)
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = str + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name, //con la stringa str distinguo parametri di stanza collegata 
                                                                                                                       //da parametri caratteristici della stanza collegata stessa
                                BuiltInParam = (int)idef.BuiltInParameter,
                                ClassPropertyName = "((FamilyInstance)this).ToRoom"
                            });
                        }
                        else
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = str + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name,
                                BuiltInParam = -1,
                                ClassPropertyName = "((FamilyInstance)this).ToRoom"
                            });
                        }
                    }
                }

                //Instance Parameters "della stanza"
                str = "Locale";
                // Room parameters of ordinary family instances use the prefix "Locale" and the
                // Room expression.
                foreach (Parameter par in roomPars)
                {
                    if (par.StorageType != StorageType.None)
                    {
                        InternalDefinition idef = par.Definition as InternalDefinition;
                        if (idef != null)
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = str + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name, //con la stringa str distinguo parametri di stanza collegata 
                                                                                                                       //da parametri caratteristici della stanza collegata stessa
                                BuiltInParam = (int)idef.BuiltInParameter,
                                ClassPropertyName = "((FamilyInstance)this).Room"
                            });
                        }
                        else
                        {
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = str + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name,
                                BuiltInParam = -1,
                                ClassPropertyName = "((FamilyInstance)this).Room"
                            });
                        }
                    }
                }

                //Element Id
                string id = "ID Elemento";
                // The element id entry has no Revit parameter behind it; the pruning branch always
                // keeps it.
                instanceParameters.Add(new ParameterItem() { IsTypeParameter = false, DefinitionName = id, BuiltInParam = -1, ClassPropertyName = "ElementId" });


                //Material Parameters
                string mat = "Materiale";
                foreach (Parameter par in materialPars)
                {
                    if (par.StorageType != StorageType.None)
                    {
                        InternalDefinition idef = par.Definition as InternalDefinition;
                        if (idef != null)
                        {
                            //parametro Built in (se il parametro è -1 è parametro di materiale termico)
                            if (idef.BuiltInParameter == BuiltInParameter.INVALID)
                            {
                                instanceParameters.Add(new ParameterItem()
                                {
                                    IsTypeParameter = false,
                                    DefinitionName = mat + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name,
                                    BuiltInParam = -1,
                                    ClassPropertyName = "Material",
                                });

                            }
                            else if ((long)(idef.BuiltInParameter) == -1010109 || (long)(idef.BuiltInParameter) == -1010108 ||
                                     (long)(idef.BuiltInParameter) == -1010106 || (long)(idef.BuiltInParameter) == -1010103 ||
                                     (long)(idef.BuiltInParameter) == -1001205 || (long)(idef.BuiltInParameter) == -1001203 ||
                                     (long)(idef.BuiltInParameter) == -1140422 || (long)(idef.BuiltInParameter) == -1140355 || (long)(idef.BuiltInParameter) == -1140309)
                            {
                                // Other built-in material parameters are offered only if their id
                                // is one of the listed values; every other built-in material
                                // parameter is left out.
                                instanceParameters.Add(new ParameterItem()
                                {
                                    IsTypeParameter = false,
                                    DefinitionName = mat + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name,
                                    BuiltInParam = (int)idef.BuiltInParameter,
                                    ClassPropertyName = "Material",
                                });
                            }
                        }
                        else
                        {
                            // Non-InternalDefinition material parameters are added by name with
                            // the "Materiale" prefix.
                            instanceParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = false,
                                DefinitionName = mat + ParameterItem.ClassPropertyNameDelimiter + par.Definition.Name,
                                BuiltInParam = -1,
                                ClassPropertyName = "Material",
                            });
                        }
                    }
                }
            }
            else
            {
                //Remove non-valid
                instanceParameters.RemoveWhere(item =>
                {
                    Parameter equalPar = null;
                    IList<Parameter> pars = null;
                    // An item with a non-empty ClassPropertyName is compared with the matching
                    // room or material list; one without it is compared with the element's own
                    // parameters.
                    if (item.ClassPropertyName.Any())
                    {
                        if (item.ClassPropertyName == "((FamilyInstance)this).FromRoom")
                        {
                            pars = fromRoomPars;
                        }
                        else if (item.ClassPropertyName == "((FamilyInstance)this).ToRoom")
                        {
                            pars = toRoomPars;
                        }
                        else if (item.ClassPropertyName == "((FamilyInstance)this).Room")
                        {
                            pars = roomPars;
                        }
                        else if (item.ClassPropertyName == "ElementId")
                        {
                            // The element id entry never gets removed.
                            return false;
                        }
                        else if (item.ClassPropertyName == "Material")
                        {
                            pars = materialPars;
                        }

                    }
                    else
                    {
                        pars = instancePars;
                    }



                    // Built-in items match on the BuiltInParameter id alone, so the display name
                    // and prefix do not matter for them.
                    if (item.IsBuiltIn())
                    {
                        equalPar = pars.FirstOrDefault(p => p.Definition is InternalDefinition &&
                                                                item.BuiltInParam == (int)(p.Definition as InternalDefinition).BuiltInParameter);
                    }
                    else
                    {
                        equalPar = pars.FirstOrDefault(p =>
                        {
                            string defName = p.Definition.Name;
                            // Material and room items were stored with their prefix ("Materiale",
                            // "Locale", "Da locale", "A locale") and the delimiter in front of
                            // their name. The same prefix has to be added here, or none of them
                            // would ever match and all of them would be dropped.
                            if (item.ClassPropertyName.Any())
                            {
                                // Takes the stored name up to and including the character at the
                                // delimiter's index. Example: for "Locale", delimiter, "Area" it
                                // yields "Locale" plus that character, which is put in front of
                                // each candidate name.
                                string marker = item.DefinitionName.Substring(0, item.DefinitionName.IndexOf(ParameterItem.ClassPropertyNameDelimiter) + 1);
                                defName = marker + p.Definition.Name;
                            }
                            return defName == item.DefinitionName;
                        });
                    }
                    // RemoveWhere drops an item only when the current sample has no matching
                    // parameter.
                    if (equalPar != null) return false;
                    return true;

                });
            }



        }
        


        /// <summary>
        /// Raccolta dei parametri di type
        /// </summary>
        /// <param name="types"></param>
        /// <param name="typeParameters"></param>
        private static void GetTypeParameters(HashSet<Element> types, ref HashSet<ParameterItem> typeParameters)
        {
            // The family is represented by its first type; a set without an ElementType empties an
            // existing type set.
            ElementType type = types.FirstOrDefault() as ElementType;
            if (type == null)
            {
                if (typeParameters != null) typeParameters.Clear();
                return;
            }

            IList<Parameter> pars = type.Ext_GetElementParameters();

            // The first call fills the set from the type's usable parameters; later calls only
            // remove items.
            if (typeParameters == null)
            {
                typeParameters = new HashSet<ParameterItem>(new ParameterItemEqualityComparer(true));
                foreach (Parameter par in pars)
                {
                    if (par.StorageType != StorageType.None)
                    {
                        InternalDefinition idef = par.Definition as InternalDefinition;
                        if (idef != null)
                        {
                            // Type items leave ClassPropertyName unset, and IsTypeParameter is
                            // true so the parameter list can mark them with the type icon.
                            typeParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = true,
                                DefinitionName = par.Definition.Name,
                                BuiltInParam = (int)idef.BuiltInParameter
                            });
                        }
                        else
                        {
                            typeParameters.Add(new ParameterItem()
                            {
                                IsTypeParameter = true,
                                DefinitionName = par.Definition.Name,
                                BuiltInParam = -1
                            });
                        }
                    }
                }
            }
            else
            {
                // Built-in type items match by id, the others by plain definition name, since type
                // items carry no prefix.
                typeParameters.RemoveWhere(item =>
                {
                    Parameter equalPar = null;
                    if (item.IsBuiltIn())
                    {
                        equalPar = pars.FirstOrDefault(p => p.Definition is InternalDefinition &&
                                                                item.BuiltInParam == (int)(p.Definition as InternalDefinition).BuiltInParameter);
                    }
                    else
                    {
                        equalPar = pars.FirstOrDefault(p => p.Definition.Name == item.DefinitionName);
                    }
                    if (equalPar != null) return false;
                    return true;
                });
            }

        }



        #endregion

        #region Gestione eventi del TreeViewFamilies

        /// <summary>
        /// Intercetta la selezione/deselezione di tutte le categorie/famiglie
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeViewFamilies_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Changing Checked from code inside this handler, or from the check buttons, raises
            // AfterCheck again; the flag stops that nested call from repeating the work.
            if (_isUpdating) return;
            _isUpdating = true;

            //Spunto o toglie spunto categoria o famiglia
            if (e.Node.Parent == null)
            {
                // Unticking a category changes nothing else, so its families stay unticked.
                if (e.Node.Checked)
                {
                    CheckAllFamilies(e.Node, false); //la categoria è stata spuntata quindi tolgo tutti gli spunti delle famiglie di quella categoria
                    e.Node.NodeFont = TreeViewFamiliesItemFont(false);
                    e.Node.Text = e.Node.Text; //questa assegnazione fa scatenare l'evento .Draw per ri-disegnare tutto il controllo
                }
            }
            else
            {
                if (e.Node.Checked)
                {
                    e.Node.Parent.Checked = false; //la famiglia è stata spuntata quindi tolgo la spunta alla categoria
                }
                // After a family changes, the category is bold only while at least one of its
                // families is still ticked.
                e.Node.Parent.NodeFont = TreeViewFamiliesItemFont(AnyFamilyChecked(e.Node.Parent));
                e.Node.Parent.Text = e.Node.Parent.Text; //questa assegnazione fa scatenare l'evento .Draw per ri-disegnare tutto il controllo
            }

            // ShowRuleErrors saves the tree state into the rule before validating, and the
            // parameter list is then rebuilt from the new ticks.
            ShowRuleErrors(_currentRuleId);
            LoadListViewParameters();

            _isUpdating = false;
        }

        /// <summary>
        /// Prima dello spunto del TreeViewFamilies
        /// </summary>
        /// <param name="sender"></param>
        private void treeViewFamilies_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling here blocks both ticking and unticking of nodes the current rule cannot
            // claim, and it applies to changes made from code as well as by mouse.
            if (e.Node.Parent == null)
            {
                e.Cancel = IsCategoryNodeReadOnly(e.Node);
            }
            else
            {
                e.Cancel = IsFamilyNodeReadOnly(e.Node);
            }
        }
        #endregion

        #region TreeViewFamilies utilità

        #region Gestione eventi form

        /// <summary>
        /// Tick sul bottone di spunta
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void buttonCheckAll_Click(object sender, EventArgs e)
        {
            // With the flag set, the AfterCheck calls raised below return at once, so validation
            // and the list reload run only once, at the end.
            if (_isUpdating) return;
            _isUpdating = true;

            foreach (TreeNode node in treeViewFamilies.Nodes)
            {
                node.Checked = true;
                // BeforeCheck may refuse the category. In that case each family is tried on its
                // own, and the unavailable ones are refused too.
                if (!node.Checked)
                {
                    foreach (TreeNode child in node.Nodes)
                    {
                        child.Checked = true;
                    }
                }
                else
                {
                    // A checked category clears its families, as a check by hand does.
                    CheckAllFamilies(node, false);
                }
            }
            // Validation and the parameter list run once after all nodes have changed.
            ShowRuleErrors(_currentRuleId);
            LoadListViewParameters();

            _isUpdating = false;
        }

        /// <summary>
        /// Tick sul bottone di deseleziona
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCheckNone_Click(object sender, EventArgs e)
        {
            if (_isUpdating) return;
            _isUpdating = true;
            // Every category and its families are unticked, except nodes that BeforeCheck keeps as
            // they are.
            foreach (TreeNode node in treeViewFamilies.Nodes)
            {
                node.Checked = false;
                CheckAllFamilies(node, false);
            }
            ShowRuleErrors(_currentRuleId);
            LoadListViewParameters();

            _isUpdating = false;
        }

        /// <summary>
        /// Spunta su tutte le categorie
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxAllCategories_CheckedChanged(object sender, EventArgs e)
        {
            // Switching the all-categories option discards the rule's stored families and
            // categories. LoadTreeViewFamilies then reads the checkbox to decide which categories
            // to show checked and which to disable.
            MosaicoParameterRule rule = MosaicoParameter.Rules.FirstOrDefault(item => item.Id == _currentRuleId);
            if (rule == null) return;
            rule.FamilyNames.Clear();
            rule.CategoryIds.Clear();

            LoadTreeViewFamilies(_currentRuleId);
            ShowRuleErrors(_currentRuleId);
            LoadListViewParameters();
        }
        #endregion

        #region Funzioni di utilità


        /// <summary>
        /// Each change here still goes through BeforeCheck and AfterCheck like a tick by hand.
        /// </summary>
        private void CheckAllCategory(bool check)
        {
            foreach (TreeNode node in treeViewFamilies.Nodes)
            {
                node.Checked = check;
            }
        }

        /// <summary>
        /// Spunta tutte le famiglie di una categoria
        /// </summary>
        /// <param name="catNode"></param>
        /// <param name="check"></param>
        private void CheckAllFamilies(TreeNode catNode, bool check)
        {
            // Every family change passes through BeforeCheck, so unavailable families keep their
            // state.
            foreach (TreeNode famItem in catNode.Nodes)
            {
                famItem.Checked = check;
            }
        }

        /// <summary>
        /// restituisce vero se ci sono delle famiglie di una categoria spuntate
        /// </summary>
        /// <param name="catNode"></param>
        /// <returns></returns>
        private bool AnyFamilyChecked(TreeNode catNode)
        {
            // Only root nodes have families, so this returns false for a family node.
            if (catNode.Parent != null) return false;

            bool anyChecked = false;

            foreach (TreeNode child in catNode.Nodes)
            {
                if (child.Checked)
                {
                    anyChecked = true;
                    break;
                }
            }

            return anyChecked;
        }
        #endregion

        #endregion

        #region Abilitazione controlli, carica righe in rowRules e nella regola corrente

        /// <summary>
        /// Enable disable di alcuni controlli
        /// </summary>
        private void EnableControls()
        {
            // Attivo i controlli solo se l'utente ha selezionato una regola nella lista
            panelRule.Visible = _currentRuleId >= 0;//appare quando esiste una regola in listViewRules

            // The check buttons are turned off while the rule covers all categories, because the
            // tree then shows everything as checked.
            buttonCheckAll.Enabled = !checkBoxAllCategories.Checked;
            buttonCheckNone.Enabled = !checkBoxAllCategories.Checked;

            IEnumerable<MosaicoParameterRule> otherMosParRules = MosaicoParameter.Rules.Where(item => item.Id != _currentRuleId);
            // The all-categories option is offered only when no other rule claims anything.
            // Example: if another rule names a single family, this rule cannot switch to all
            // categories.
            checkBoxAllCategories.Enabled = !otherMosParRules.Any(item => item.AllCategoryNames) &&
                                       !otherMosParRules.Any(item => item.CategoryIds.Any()) &&
                                       !otherMosParRules.Any(item => item.FamilyNames.Any());


        }



        /// <summary>
        /// Restituisce la lista dei nomi delle famiglie e categorie segnate
        /// </summary>
        /// <returns></returns>
        private List<string> GetCheckedFamilyNames()
        {
            // Collects the text of every ticked family node; the state of the category nodes does
            // not affect the result.
            List<string> names = new List<string>();

            foreach (TreeNode catItem in treeViewFamilies.Nodes)
            {
                foreach (TreeNode famItem in catItem.Nodes)
                {
                    if (famItem.Checked)
                    {
                        names.Add(famItem.Text);
                    }
                }
            }

            return names;
        }

        #endregion

        #region Gestione di userRule, marca, shared parameter e range valori

        /// <summary>
        /// Salvataggio di una regola
        /// </summary>
        /// <param name="ruleId"></param>
        private bool SaveRule(int ruleId)
        {
            // Copies name, option, ticks and rule text from the form into the rule with this id.
            // An unknown id changes nothing and returns false.
            MosaicoParameterRule rule = MosaicoParameter.Rules.FirstOrDefault(item => item.Id == ruleId);
            if (rule == null) return false;
            rule.Name = textBoxRuleName.Text;
            rule.AllCategoryNames = checkBoxAllCategories.Checked;

            //Salva le famiglie e categorie spuntate in treeViewFamilies
            rule.FamilyNames.Clear();
            // Rebuilt from the tree on every save: category ids come from node Name, families from
            // node Text, which LoadTreeViewFamilies sets to the same string.
            rule.CategoryIds.Clear();
            foreach (TreeNode catItem in treeViewFamilies.Nodes)
            {
                if (catItem.Checked)
                {
                    rule.CategoryIds.Add(catItem.Name);
                }
                foreach (TreeNode famItem in catItem.Nodes)
                {
                    if (famItem.Checked)
                    {
                        rule.FamilyNames.Add(famItem.Text);
                    }
                }
            }


            //Salva la regola corrente
            HashSet<ParameterItem> ruleAvailableParameters = GetRuleAvailableParameters(rule.Id, MosaicoParameter);
            List<string> invalidParameters;
            // The text is parsed against the parameters available for the ticks just saved, so the
            // order of these two steps matters. The invalid names are not used here.
            rule.SetUserRule(textBoxRule.Text, ruleAvailableParameters, out invalidParameters);
            return true;
        }

        /// <summary>
        /// Caricamento di una regola
        /// </summary>
        /// <param name="ruleId"></param>
        private bool LoadRule(int ruleId)
        {
            // Fills the panel from the rule, then builds the tree, which reads
            // checkBoxAllCategories, so the checkbox must be set first.
            MosaicoParameterRule rule = MosaicoParameter.Rules.FirstOrDefault(item => item.Id == ruleId);
            if (rule == null) return false;

            textBoxRuleName.Text = rule.Name;
            textBoxRule.Text = rule.UserRule;
            checkBoxAllCategories.Checked = rule.AllCategoryNames;
            LoadTreeViewFamilies(ruleId);
            // ShowRuleErrors saves the rule straight back from the freshly loaded controls before
            // it validates and colours.
            ShowRuleErrors(ruleId);
            LoadListViewParameters();

            return true;
        }

        #endregion

        #region Validazione campi di input dell'utente

        /// <summary>
        /// Controlla se la famiglia del tree view non è disponibile
        /// </summary>
        /// <param name="famNode"></param>
        /// <returns></returns>
        private bool IsFamilyNodeReadOnly(TreeNode famNode)
        {
            // Families are keyed by display text, matching how _currentRuleAvailableFamilies is
            // filled.
            if (_currentRuleAvailableFamilies.Contains(famNode.Text)) return false;
            return true;
        }

        /// <summary>
        /// Controlla se la categoria del tree view non è disponibile
        /// </summary>
        /// <param name="catNode"></param>
        /// <returns></returns>
        private bool IsCategoryNodeReadOnly(TreeNode catNode)
        {
            // Categories are keyed by node Name, which holds the category id string.
            if (_currentRuleAvailableCategories.Contains(catNode.Name)) return false;
            return true;
        }

        #endregion

        #region Funzioni per gestire le regole definite dall'utente.

        private void buttonRulesAdd_Click(object sender, EventArgs e)
        {
            // The model decides whether the rule is accepted; a refused rule adds no row.
            MosaicoParameterRule rule = AddRule();
            if (rule == null) return;

            //aggiungi a listViewRules
            ListViewItem item = new ListViewItem(rule.Name);
            // The row is marked selected before it joins the list, and its Tag carries the rule id
            // that the selection handler reads.
            item.Selected = true;
            item.Tag = rule.Id;
            listViewRules.Items.Add(item);

            //adesso è disponibile la regola nuova
            EnableControls();
        }
        private void buttonRulesDel_Click(object sender, EventArgs e)
        {
            if (listViewRules.SelectedItems.Count <= 0) return;
            // Tag holds the rule id, and the row index is needed to select a neighbour after
            // removal.
            int ruleId = (int)listViewRules.SelectedItems[0].Tag;
            int index = listViewRules.SelectedItems[0].Index;

            if (RemoveRule(ruleId))
            {
                //togli da listViewRules
                _currentRuleId = -1;
                // The current id is cleared before the row is removed, so any selection change
                // that follows does not try to save the deleted rule.
                listViewRules.Items.RemoveAt(index);
                EnableControls();

                // Selects the row that moved into the removed position, so the next rule takes
                // focus; after removing the last row nothing is selected.
                if (0 <= index && index < listViewRules.Items.Count)
                    listViewRules.Items[index].Selected = true;
            }
        }
        /// <summary>
        /// Switching rows raises this handler first for the deselected row and then for the
        /// selected one. On the first call the old rule is saved and _currentRuleId becomes -1; on
        /// the second the new rule is loaded.
        /// </summary>
        private void listViewRules_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            //salvo la regola vecchia e la visualizzo
            if (_currentRuleId >= 0)
            {
                SaveRule(_currentRuleId);
                //ottengo l'indice e modifica il testo dell'item. Potrebbe essere stato modificato il testo
                int i = RuleIndexFromId(_currentRuleId);
                if (i >= 0)
                {
                    listViewRules.Items[i].Text = MosaicoParameter.GetRuleName(_currentRuleId);

                    // Image 0 of imageListRules marks an invalid rule; -1 removes the mark.
                    if (MosaicoParameter.IsRuleValid(_currentRuleId))
                    {
                        listViewRules.Items[i].ImageIndex = -1;
                    }
                    else
                    {
                        listViewRules.Items[i].ImageIndex = 0;
                    }
                }
            }

            //aggiorno la regola corrente e visualizzo
            if (listViewRules.SelectedItems.Count <= 0)
            {
                _currentRuleId = -1;
                EnableControls();
                return;
            }

            // The row's Tag is the rule id used for all later lookups.
            int ruleId = (int)listViewRules.SelectedItems[0].Tag;
            _currentRuleId = ruleId;

            //carica la regola così selezionata
            LoadRule(_currentRuleId);

            EnableControls();

        }
        /// <summary>
        /// Aggiunta di una nuova regola
        /// </summary>
        private MosaicoParameterRule AddRule()
        {
            // The new rule is passed to the model with its default values; the returned id decides
            // whether the caller adds a row.
            MosaicoParameterRule newRule = new MosaicoParameterRule();
            // AddRule returns a negative id when it refuses the rule, and then nothing is added
            // to the list.
            int newRuleId = MosaicoParameter.AddRule(newRule);
            if (newRuleId >= 0)
                return newRule;

            return null;
        }

        /// <summary>
        /// Rimozione di una regola
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        private bool RemoveRule(int ruleId)
        {
            // The result tells the caller whether to remove the row and reset the current rule.
            return MosaicoParameter.RemoveRule(ruleId);
        }
        /// <summary>
        /// Restituisce il colore della regola
        /// </summary>
        /// <param name="isValid"></param>
        /// <returns></returns>
        private static Color RuleColor(bool isValid)
        {
            // Black for a valid rule, red for an invalid one.
            if (isValid) return Color.Black;
            return Color.Red;

        }


        #endregion

        #region gestione labels di listViewStampe

        /// <summary>
        /// Carica tutti gli item con singola immaginme vuota oppure con due immagini: attenzione (che corrisponde al 
        /// fatto che l'espressione non è più valida.
        /// </summary>
        private void LoadListViewRules()
        {
            // Rebuilds every row from the model. A parameter with no rules gets one empty rule
            // first, so the panel always has a rule to show.
            listViewRules.Items.Clear();
            if (MosaicoParameter.Rules.Count == 0)
            {
                MosaicoParameter.AddRule(new MosaicoParameterRule());
            }

            foreach (MosaicoParameterRule rule in MosaicoParameter.Rules)
            {
                //aggiorna la nuova regola
                HashSet<ParameterItem> ruleAvailableParameters = GetRuleAvailableParameters(rule.Id, MosaicoParameter);
                List<string> invalidParameters;
                // Each rule is checked against the parameters available now, so IsValid and the
                // warning icon reflect the current document.
                rule.LoadUserRuleFromRule(ruleAvailableParameters, out invalidParameters);

                ListViewItem item = new ListViewItem(rule.Name);
                item.Tag = rule.Id;
                if (!rule.IsValid)
                {
                    item.ImageIndex = 0;
                }
                listViewRules.Items.Add(item);
            }



            //Seleziona la prima regola se esiste.
            if (_currentRuleId >= 0)
            {
                // When no rule is current yet, as on first load, the first row is selected
                // instead, which loads it through the selection handler.
                int index = RuleIndexFromId(_currentRuleId);
                if (index >= 0) listViewRules.SelectedIndices.Add(index);

            }
            else
            {
                if (listViewRules.Items.Count > 0)
                {
                    listViewRules.Items[0].Selected = true;
                }
            }
        }
        /// <summary>
        /// Restituisce l'indice dell'elemento in listViewRules con ruleId specificato
        /// </summary>
        /// <returns></returns>
        private int RuleIndexFromId(int ruleId)
        {

            // Linear search over the rows, comparing each Tag with the id; -1 means no row shows
            // that rule.
            for (int i = 0; i < listViewRules.Items.Count; i++)
            {
                if (ruleId == (int)listViewRules.Items[i].Tag)
                {
                    return i;
                }
            }

            return -1;
        }


        #endregion

        #region Gestione OK, Cancel

        /// <summary>
        /// Gestione bottone OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.OK, so the form closes after this saves.
            SaveMosaicoParameter();
        }

        /// <summary>
        /// Salvataggio finale della regola e del MosaicoParameter
        /// </summary>
        private void SaveMosaicoParameter()
        {
            // The current rule is saved last, because rules left earlier were already saved by the
            // selection handler.
            MosaicoParameter.Name = textBoxMosParName.Text;
            MosaicoParameter.IsProjectParameter = checkBoxIsProjectParameter.Checked;
            SaveRule(_currentRuleId);
        }

        private void buttonVerifica_Click(object sender, EventArgs e)
        {
            // Validates and recolours the current rule, which also saves it first.
            ShowRuleErrors(_currentRuleId);
        }
        #endregion

        #region Gestione validazione

        /// <summary>
        /// Se vero tutte le regole stampano un valore valido
        /// </summary>
        /// <param name="mpar"></param>
        /// <returns></returns>
        public static bool CheckRules(MosaicoParameter mpar)
        {
            // All stops at the first invalid rule. Each rule it reaches is refreshed against the
            // current caches, which updates that rule's state.
            return mpar.Rules.All(item =>
                                {
                                    HashSet<ParameterItem> ruleAvailableParameters = GetRuleAvailableParameters(item.Id, mpar);
                                    List<string> invalidParameters;
                                    item.LoadUserRuleFromRule(ruleAvailableParameters, out invalidParameters);
                                    return item.IsValid;
                                });
        }

        /// <summary>
        /// Restituisce vero se una regola è valida
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="parNamesNotAvailable"></param>
        /// <returns></returns>
        public bool CheckRule(int ruleId, out List<string> parNamesNotAvailable)
        {
            // The out list stays null when the rule does not exist.
            parNamesNotAvailable = null;

            MosaicoParameterRule rule = MosaicoParameter.Rules.FirstOrDefault(item => item.Id == ruleId);
            if (rule == null) return false;

            // Parses the user text against the available parameters; the names it cannot find are
            // returned through the out list.
            rule.LoadRuleFromUserRule(GetRuleAvailableParameters(ruleId, MosaicoParameter), out parNamesNotAvailable);
            return rule.IsValid;
        }
        /// <summary>
        /// Metodo d'ausilio alla grafica
        /// </summary>
        /// <returns></returns>
        private void ShowRuleErrors(int ruleId)
        {
            //aggiorna la nuova regola
            SaveRule(ruleId);

            //calcola i parametri che non sono disponibili per questa regola
            List<string> parNamesNotAvailable;
            // Nodes are coloured only when the rule is invalid; a valid rule leaves every ticked
            // node black.
            bool valid = CheckRule(ruleId, out parNamesNotAvailable);

            //Elabora in modo grafico il risultato in treeViewFamilies
            //attribuisce la marca rosso ai campi non disponibili.
            foreach (TreeNode catItem in treeViewFamilies.Nodes)
            {
                // Validity is checked per category, so a category shows black unless it is ticked
                // and the rule is invalid.
                bool validCat = true;
                if (catItem.Checked && !valid)
                {
                    //Elementi con il type
                    HashSet<ParameterItem> typePars = null;
                    // catItem.Name is the category id, which is also the TypesByCategory key.
                    if (TypesByCategory[catItem.Name] != null)
                    {
                        GetTypeParameters(TypesByCategory[catItem.Name], ref typePars); //assegna a typePars null se non ci sono type
                    }

                    //Elementi senza type
                    HashSet<ParameterItem> instancePars = null;
                    if (TypesByCategory[catItem.Name] == null)
                    {
                        GetInstanceParameters(catItem.Name, ref instancePars);
                    }
                    else
                    {
                        // With types present, the instance parameters come from the sample of the
                        // category's first type.
                        GetInstanceParameters(TypesByCategory[catItem.Name], ref instancePars);
                    }



                    //se esiste nella comprensione della regola un parametro che non esiste nella categoria corrente allora scrivi in rosso la categoria
                    validCat = false;
                    // A category turns red when the rule is invalid with no missing names listed,
                    // or when at least one missing name is absent from it. Example: the missing
                    // name "Altezza" found among the category's type parameters keeps it black.
                    if (parNamesNotAvailable.Any())
                    {
                        validCat = true;
                        foreach (string parName in parNamesNotAvailable)
                        {
                            ParameterItem foundPar = null;
                            if (typePars != null) foundPar = typePars.FirstOrDefault(item => item.DefinitionName == parName);
                            if (foundPar == null) foundPar = instancePars.FirstOrDefault(item => item.DefinitionName == parName);
                            if (foundPar == null)
                            {
                                validCat = false;
                                break;
                            }
                        }
                    }
                }
                catItem.ForeColor = TreeViewFamiliesItemForeColor(validCat);

                foreach (TreeNode famItem in catItem.Nodes)
                {
                    bool validFam = true;
                    // The same test per ticked family, using the types stored in the node's Tag.
                    if (famItem.Checked && !valid)
                    {
                        HashSet<ParameterItem> typePars = null;
                        GetTypeParameters(famItem.Tag as HashSet<Element>, ref typePars);
                        HashSet<ParameterItem> instancePars = null;
                        GetInstanceParameters(famItem.Tag as HashSet<Element>, ref instancePars);


                        validFam = false;
                        if (parNamesNotAvailable.Any())
                        {
                            validFam = true;
                            foreach (string parName in parNamesNotAvailable)
                            {
                                ParameterItem foundPar = typePars.FirstOrDefault(item => item.DefinitionName == parName);
                                if (foundPar == null) foundPar = instancePars.FirstOrDefault(item => item.DefinitionName == parName);
                                if (foundPar == null)
                                {
                                    validFam = false;
                                    break;
                                }
                            }
                        }
                    }
                    famItem.ForeColor = TreeViewFamiliesItemForeColor(validFam);

                }
            }

            //marca in rosso la regola nella lista
            int i = listViewRules.SelectedItems[0].Index;
            // Updates the selected row, which is this rule's row when the call comes from the rule
            // panel; the rule name may have just changed.
            listViewRules.Items[i].Text = MosaicoParameter.GetRuleName(ruleId);

            if (MosaicoParameter.IsRuleValid(ruleId))
            {
                listViewRules.Items[i].ImageIndex = -1;
            }
            else
            {
                listViewRules.Items[i].ImageIndex = 0;
            }

            // Refresh repaints the list so the new text and icon show at once.
            listViewRules.Refresh();




            //abilita i controlli in modo funzionale allo stato del form
            EnableControls();
        }
        #endregion


        /// <summary>
        /// Cambio do valore sulla user rule esegue la funzione di validazione
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxRule_Leave(object sender, EventArgs e)
        {
            // Leaving the rule text box saves the typed text into the rule and revalidates it.
            ShowRuleErrors(_currentRuleId);
        }


        #region Form di utilità


        /// <summary>
        /// Carica tutti i parametri definiti con le opzioni dell'utente di listViewParameters
        /// </summary>
        private void LoadListViewParameters()
        {
            // The list mirrors the parameters common to the current ticks; with nothing in common,
            // it stays empty.
            listViewParameters.Items.Clear();

            LoadCurrentRuleAvailableParameters();

            if ((_currentRuleAvailableInstanceParameters == null || !_currentRuleAvailableInstanceParameters.Any()) &&
                (_currentRuleAvailableTypeParameters == null || !_currentRuleAvailableTypeParameters.Any()))
            {
                return;
            }


            // This merge uses ParameterItemEqualityComparer(false), while the sets were built with
            // ParameterItemEqualityComparer(true).
            HashSet<ParameterItem> instanceAndTypeParameters = new HashSet<ParameterItem>(new ParameterItemEqualityComparer(false));
            if (_currentRuleAvailableInstanceParameters != null && _currentRuleAvailableInstanceParameters.Any()) instanceAndTypeParameters.UnionWith(_currentRuleAvailableInstanceParameters);
            if (_currentRuleAvailableTypeParameters != null && _currentRuleAvailableTypeParameters.Any()) instanceAndTypeParameters.UnionWith(_currentRuleAvailableTypeParameters);


            List<ParameterItem> instanceAndTypeParametersList = new List<ParameterItem>(instanceAndTypeParameters);
            // Sorted with ParameterItemComparer before being shown; the Tag keeps the item for the
            // double-click handler.
            instanceAndTypeParametersList.Sort(new ParameterItemComparer());
            foreach (ParameterItem item in instanceAndTypeParametersList)
            {
                ListViewItem listViewItem = new ListViewItem(item.DefinitionName);
                listViewParameters.Items.Add(listViewItem);
                listViewItem.Tag = item;
                // Image 0 is the type icon, so type parameters stand out from instance parameters.
                if (item.IsTypeParameter)
                {
                    listViewItem.ImageIndex = 0;
                }
            }
        }

        /// <summary>
        /// Assegna il nome parametro nella regola
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewParameters_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a row makes it selected, so SelectedItems[0] is the row that was
            // clicked.
            ParameterItem item = listViewParameters.SelectedItems[0].Tag as ParameterItem;
            // The caret position is saved first because assigning Text resets the selection.
            // Example: text "A + B" with "B" selected (start 4, length 1) becomes "A + " and then
            // "A + Altezza".
            int selectionStart = textBoxRule.SelectionStart;
            textBoxRule.Text = textBoxRule.Text.Remove(textBoxRule.SelectionStart, textBoxRule.SelectionLength);
            textBoxRule.Text = textBoxRule.Text.Insert(selectionStart, item.DefinitionName);
            // The new text is saved and validated at once, without waiting for the text box to
            // lose focus.
            ShowRuleErrors(_currentRuleId);

        }

        /// <summary>
        /// Primo paint del form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Aggiornamento automatico posizione controlli
        /// </summary>
        private void AdjustLayout()
        {
            // Each control stretches from its own top to the bottom of its panel. Example: a panel
            // 422 high with the list at top 58 gives a list height of 364.
            listViewParameters.Height = splitContainer1.Panel2.Height - listViewParameters.Top;
            treeViewFamilies.Height = splitContainer1.Panel1.Height - treeViewFamilies.Top;
            // The rule list and rule panel leave room for the button row plus a 20 pixel gap below
            // them.
            listViewRules.Height = splitContainerVertical.Panel1.Height - listViewRules.Top - buttonRulesAdd.Height - 20;
            panelRule.Height = splitContainerVertical.Panel2.Height - panelRule.Top - buttonRulesAdd.Height - 20;

            // All four buttons sit 10 pixels above the bottom of Panel1; both panels of the split
            // container share the same height.
            buttonRulesAdd.Location = new Point(buttonRulesAdd.Location.X, splitContainerVertical.Panel1.Bottom - buttonRulesAdd.Height - 10);
            buttonRulesDel.Location = new Point(buttonRulesDel.Location.X, splitContainerVertical.Panel1.Bottom - buttonRulesDel.Height - 10);
            buttonCheckAll.Location = new Point(buttonCheckAll.Location.X, splitContainerVertical.Panel1.Bottom - buttonCheckAll.Height - 10);
            buttonCheckNone.Location = new Point(buttonCheckNone.Location.X, splitContainerVertical.Panel1.Bottom - buttonCheckNone.Height - 10);

            // Widths fill each panel from the control's left edge to the panel's right edge.
            listViewParameters.Width = splitContainer1.Panel2.Width - listViewParameters.Left;
            treeViewFamilies.Width = splitContainer1.Panel1.Width - treeViewFamilies.Left;
            listViewRules.Width = splitContainerVertical.Panel1.Width - listViewRules.Left;
            panelRule.Width = splitContainerVertical.Panel2.Width - panelRule.Left;
        }

        #endregion


        #region Windows form designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that holds the image lists and tooltip before the base form
            // cleans up its controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametroMosaicoDlg));
            this.splitContainerVertical = new System.Windows.Forms.SplitContainer();
            this.buttonRulesDel = new System.Windows.Forms.Button();
            this.buttonRulesAdd = new System.Windows.Forms.Button();
            this.listViewRules = new System.Windows.Forms.ListView();
            this.columnHeaderRules = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.imageListRules = new System.Windows.Forms.ImageList(this.components);
            this.panelRule = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBoxAllCategories = new System.Windows.Forms.CheckBox();
            this.treeViewFamilies = new TreeViewNoDBClick();
            this.listViewParameters = new System.Windows.Forms.ListView();
            this.columnHeaderParameters = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.imageListParameters = new System.Windows.Forms.ImageList(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxRuleName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxRule = new System.Windows.Forms.TextBox();
            this.buttonCheckAll = new System.Windows.Forms.Button();
            this.buttonCheckNone = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxMosParName = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.toolTipParametroMosaico = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxIsProjectParameter = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVertical)).BeginInit();
            this.splitContainerVertical.Panel1.SuspendLayout();
            this.splitContainerVertical.Panel2.SuspendLayout();
            this.splitContainerVertical.SuspendLayout();
            this.panelRule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerVertical
            // 
            this.splitContainerVertical.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerVertical.Location = new System.Drawing.Point(14, 83);
            this.splitContainerVertical.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainerVertical.Name = "splitContainerVertical";
            // 
            // splitContainerVertical.Panel1
            // 
            this.splitContainerVertical.Panel1.Controls.Add(this.buttonRulesDel);
            this.splitContainerVertical.Panel1.Controls.Add(this.buttonRulesAdd);
            this.splitContainerVertical.Panel1.Controls.Add(this.listViewRules);
            // 
            // splitContainerVertical.Panel2
            // 
            this.splitContainerVertical.Panel2.Controls.Add(this.panelRule);
            this.splitContainerVertical.Panel2.Controls.Add(this.buttonCheckAll);
            this.splitContainerVertical.Panel2.Controls.Add(this.buttonCheckNone);
            this.splitContainerVertical.Size = new System.Drawing.Size(1193, 583);
            this.splitContainerVertical.SplitterDistance = 195;
            this.splitContainerVertical.TabIndex = 2;
            // 
            // buttonRulesDel
            // 
            this.buttonRulesDel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRulesDel.Image = global::ReviLink2k25n.Properties.Resources.EliminaParametro;
            this.buttonRulesDel.Location = new System.Drawing.Point(59, 538);
            this.buttonRulesDel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonRulesDel.Name = "buttonRulesDel";
            this.buttonRulesDel.Size = new System.Drawing.Size(42, 41);
            this.buttonRulesDel.TabIndex = 3;
            this.toolTipParametroMosaico.SetToolTip(this.buttonRulesDel, "Elimina Regola");
            this.buttonRulesDel.UseVisualStyleBackColor = true;
            this.buttonRulesDel.Click += new System.EventHandler(this.buttonRulesDel_Click);
            // 
            // buttonRulesAdd
            // 
            this.buttonRulesAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRulesAdd.Image = global::ReviLink2k25n.Properties.Resources.NuovoParametro;
            this.buttonRulesAdd.Location = new System.Drawing.Point(8, 538);
            this.buttonRulesAdd.Margin = new System.Windows.Forms.Padding(4);
            this.buttonRulesAdd.Name = "buttonRulesAdd";
            this.buttonRulesAdd.Size = new System.Drawing.Size(42, 41);
            this.buttonRulesAdd.TabIndex = 1;
            this.toolTipParametroMosaico.SetToolTip(this.buttonRulesAdd, "Aggiungi Regola");
            this.buttonRulesAdd.UseVisualStyleBackColor = true;
            this.buttonRulesAdd.Click += new System.EventHandler(this.buttonRulesAdd_Click);
            // 
            // listViewRules
            // 
            this.listViewRules.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewRules.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderRules});
            this.listViewRules.FullRowSelect = true;
            this.listViewRules.Location = new System.Drawing.Point(8, 13);
            this.listViewRules.Margin = new System.Windows.Forms.Padding(4);
            this.listViewRules.MultiSelect = false;
            this.listViewRules.Name = "listViewRules";
            this.listViewRules.Size = new System.Drawing.Size(185, 518);
            this.listViewRules.SmallImageList = this.imageListRules;
            this.listViewRules.TabIndex = 0;
            this.listViewRules.UseCompatibleStateImageBehavior = false;
            this.listViewRules.View = System.Windows.Forms.View.Details;
            this.listViewRules.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewRules_ItemSelectionChanged);
            // 
            // columnHeaderRules
            // 
            this.columnHeaderRules.Text = "Regole";
            this.columnHeaderRules.Width = 164;
            // 
            // imageListRules
            // 
            this.imageListRules.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListRules.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRules.ImageStream")));
            this.imageListRules.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListRules.Images.SetKeyName(0, "exclamation.png");
            // 
            // panelRule
            // 
            this.panelRule.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRule.BackColor = System.Drawing.SystemColors.Control;
            this.panelRule.Controls.Add(this.splitContainer1);
            this.panelRule.Controls.Add(this.label2);
            this.panelRule.Controls.Add(this.textBoxRuleName);
            this.panelRule.Controls.Add(this.label3);
            this.panelRule.Controls.Add(this.textBoxRule);
            this.panelRule.Location = new System.Drawing.Point(17, 13);
            this.panelRule.Margin = new System.Windows.Forms.Padding(4);
            this.panelRule.Name = "panelRule";
            this.panelRule.Size = new System.Drawing.Size(969, 519);
            this.panelRule.TabIndex = 11;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Location = new System.Drawing.Point(6, 92);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.checkBoxAllCategories);
            this.splitContainer1.Panel1.Controls.Add(this.treeViewFamilies);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel2.Controls.Add(this.listViewParameters);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Panel2.Controls.Add(this.label6);
            this.splitContainer1.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel2_Paint);
            this.splitContainer1.Size = new System.Drawing.Size(958, 422);
            this.splitContainer1.SplitterDistance = 400;
            this.splitContainer1.TabIndex = 15;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(193, 15);
            this.label4.TabIndex = 5;
            this.label4.Text = "Categorie/Famiglie di applicazione:";
            // 
            // checkBoxAllCategories
            // 
            this.checkBoxAllCategories.AutoSize = true;
            this.checkBoxAllCategories.Location = new System.Drawing.Point(4, 32);
            this.checkBoxAllCategories.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxAllCategories.Name = "checkBoxAllCategories";
            this.checkBoxAllCategories.Size = new System.Drawing.Size(356, 19);
            this.checkBoxAllCategories.TabIndex = 10;
            this.checkBoxAllCategories.Text = "Applica la regola a tutte le categorie a prescindere dal progetto";
            this.checkBoxAllCategories.UseVisualStyleBackColor = true;
            this.checkBoxAllCategories.CheckedChanged += new System.EventHandler(this.checkBoxAllCategories_CheckedChanged);
            // 
            // treeViewFamilies
            // 
            this.treeViewFamilies.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewFamilies.CheckBoxes = true;
            this.treeViewFamilies.HideSelection = false;
            this.treeViewFamilies.Location = new System.Drawing.Point(4, 58);
            this.treeViewFamilies.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewFamilies.Name = "treeViewFamilies";
            this.treeViewFamilies.Size = new System.Drawing.Size(393, 359);
            this.treeViewFamilies.TabIndex = 0;
            this.treeViewFamilies.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewFamilies_BeforeCheck);
            this.treeViewFamilies.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFamilies_AfterCheck);
            // 
            // listViewParameters
            // 
            this.listViewParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewParameters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderParameters});
            this.listViewParameters.FullRowSelect = true;
            this.listViewParameters.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewParameters.LabelWrap = false;
            this.listViewParameters.Location = new System.Drawing.Point(4, 58);
            this.listViewParameters.Margin = new System.Windows.Forms.Padding(4);
            this.listViewParameters.Name = "listViewParameters";
            this.listViewParameters.Size = new System.Drawing.Size(541, 359);
            this.listViewParameters.SmallImageList = this.imageListParameters;
            this.listViewParameters.TabIndex = 12;
            this.listViewParameters.UseCompatibleStateImageBehavior = false;
            this.listViewParameters.View = System.Windows.Forms.View.Details;
            this.listViewParameters.DoubleClick += new System.EventHandler(this.listViewParameters_DoubleClick);
            // 
            // columnHeaderParameters
            // 
            this.columnHeaderParameters.Text = "Parametri";
            this.columnHeaderParameters.Width = 192;
            // 
            // imageListParameters
            // 
            this.imageListParameters.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListParameters.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListParameters.ImageStream")));
            this.imageListParameters.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListParameters.Images.SetKeyName(0, "T.bmp");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 0);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(105, 15);
            this.label5.TabIndex = 13;
            this.label5.Text = "Parametri comuni:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(4, 34);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(265, 15);
            this.label6.TabIndex = 14;
            this.label6.Text = "Doppio click per inserire il parametro nella regola";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 22);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "Nome:";
            // 
            // textBoxRuleName
            // 
            this.textBoxRuleName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxRuleName.Location = new System.Drawing.Point(62, 14);
            this.textBoxRuleName.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxRuleName.Name = "textBoxRuleName";
            this.textBoxRuleName.Size = new System.Drawing.Size(903, 23);
            this.textBoxRuleName.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 49);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 15);
            this.label3.TabIndex = 3;
            this.label3.Text = "Regola:";
            // 
            // textBoxRule
            // 
            this.textBoxRule.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxRule.Location = new System.Drawing.Point(62, 40);
            this.textBoxRule.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxRule.Name = "textBoxRule";
            this.textBoxRule.Size = new System.Drawing.Size(903, 23);
            this.textBoxRule.TabIndex = 4;
            this.textBoxRule.Leave += new System.EventHandler(this.textBoxRule_Leave);
            // 
            // buttonCheckAll
            // 
            this.buttonCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCheckAll.Image = global::ReviLink2k25n.Properties.Resources.SelezionaTutto;
            this.buttonCheckAll.Location = new System.Drawing.Point(17, 538);
            this.buttonCheckAll.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCheckAll.Name = "buttonCheckAll";
            this.buttonCheckAll.Size = new System.Drawing.Size(42, 41);
            this.buttonCheckAll.TabIndex = 6;
            this.toolTipParametroMosaico.SetToolTip(this.buttonCheckAll, "Seleziona tutte le categorie");
            this.buttonCheckAll.UseVisualStyleBackColor = true;
            this.buttonCheckAll.Click += new System.EventHandler(this.buttonCheckAll_Click);
            // 
            // buttonCheckNone
            // 
            this.buttonCheckNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCheckNone.Image = global::ReviLink2k25n.Properties.Resources.DeselezionaTutto;
            this.buttonCheckNone.Location = new System.Drawing.Point(66, 538);
            this.buttonCheckNone.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCheckNone.Name = "buttonCheckNone";
            this.buttonCheckNone.Size = new System.Drawing.Size(42, 41);
            this.buttonCheckNone.TabIndex = 8;
            this.toolTipParametroMosaico.SetToolTip(this.buttonCheckNone, "Deseleziona tutto");
            this.buttonCheckNone.UseVisualStyleBackColor = true;
            this.buttonCheckNone.Click += new System.EventHandler(this.buttonCheckNone_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 22);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Nome Parametro:";
            // 
            // textBoxMosParName
            // 
            this.textBoxMosParName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMosParName.Location = new System.Drawing.Point(125, 14);
            this.textBoxMosParName.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxMosParName.Name = "textBoxMosParName";
            this.textBoxMosParName.Size = new System.Drawing.Size(726, 23);
            this.textBoxMosParName.TabIndex = 4;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(1022, 675);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(88, 26);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(1119, 675);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 26);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Annulla";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // checkBoxIsProjectParameter
            // 
            this.checkBoxIsProjectParameter.AutoSize = true;
            this.checkBoxIsProjectParameter.Location = new System.Drawing.Point(125, 56);
            this.checkBoxIsProjectParameter.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxIsProjectParameter.Name = "checkBoxIsProjectParameter";
            this.checkBoxIsProjectParameter.Size = new System.Drawing.Size(172, 19);
            this.checkBoxIsProjectParameter.TabIndex = 11;
            this.checkBoxIsProjectParameter.Text = "Parametro di Progetto Revit";
            this.checkBoxIsProjectParameter.UseVisualStyleBackColor = true;
            // 
            // ParametroMosaicoDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1221, 718);
            this.Controls.Add(this.splitContainerVertical);
            this.Controls.Add(this.checkBoxIsProjectParameter);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxMosParName);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(349, 276);
            this.Name = "ParametroMosaicoDlg";
            this.Text = "Parametro Mosaico";
            this.Load += new System.EventHandler(this.ParametroMosaicoDlg_Load);
            this.splitContainerVertical.Panel1.ResumeLayout(false);
            this.splitContainerVertical.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVertical)).EndInit();
            this.splitContainerVertical.ResumeLayout(false);
            this.panelRule.ResumeLayout(false);
            this.panelRule.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
        private TreeViewNoDBClick treeViewFamilies;
        private Button buttonRulesDel;
        private Button buttonRulesAdd;
        private ListView listViewRules;
        private Label label4;
        private TextBox textBoxRule;
        private Label label3;
        private TextBox textBoxRuleName;
        private Label label2;
        private Label label1;
        private TextBox textBoxMosParName;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonCheckNone;
        private Button buttonCheckAll;
        private CheckBox checkBoxAllCategories;
        private CheckBox checkBoxIsProjectParameter;
        private Panel panelRule;
        private ColumnHeader columnHeaderRules;
        private ImageList imageListRules;
        private ToolTip toolTipParametroMosaico;
        private Label label5;
        private ListView listViewParameters;
        private SplitContainer splitContainer1;
        private Label label6;
        private ImageList imageListParameters;
        private ColumnHeader columnHeaderParameters;
        private SplitContainer splitContainerVertical;
        /// <summary>
        /// Guard shared by the AfterCheck handler and both check buttons; it is true only while one
        /// of them is changing node states.
        /// </summary>
        private bool _isUpdating;
    }
}
