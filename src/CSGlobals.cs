/*
 * Static helpers for a Revit add-in. They hold the current Revit application, document and
 * selection handles. They map ParametriMosaicoBit values to element parameter names, and they read
 * and write four parameter-name settings in the assembly's .config file. They decide from an
 * element's exact runtime type, category and parameters whether it can carry the add-in's
 * parameters. Other helpers collect element values (material areas and volumes, layer thicknesses,
 * family and category names) into RevitPropInfo2 lists, which ProcessArtsFormule substitutes into
 * text wherever a name appears in double quotes. The static handles must be assigned before any
 * method that reads ActiveDocument runs, and every Parameter.Set here needs an open Revit
 * transaction.
 */
using System;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;
using System.Configuration;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32;
using System.Reflection;
using System.Linq;

namespace ReviLink2k25n
{
	/// <summary>
	/// Every member is static, so all state here is shared process-wide by every command and
	/// document handled in the session; the type is never instantiated by the shown code.
	/// </summary>
	public sealed class CSGlobals
	{
		/// <summary>
		/// Label prefixes, each ending in a colon and a space so a value can be appended directly;
		/// they are public, static and not readonly, so any caller can reassign them at runtime.
		/// </summary>
		public static string PREFIX_ELE = "Elemento: ";
		public static string PREFIX_CAT = "Categoria: ";
		public static string PREFIX_LIV = "Livello: ";
		public static string PREFIX_FCO = "Fase costruzione: ";
		public static string PREFIX_FDE = "Fase demolizione: ";

		/// <summary>
		/// Backing fields for the public properties below. Each starts null and stays null until
		/// outside code assigns it, so helpers that read them (ActiveDocument in particular) must
		/// run after that setup.
		/// </summary>
		private static UIApplication _UIRevitApp;
		private static Autodesk.Revit.ApplicationServices.Application _RevitApp;
		private static Selection _SelectedSet;
		private static UIDocument _UIDocument;
		/// <summary>
		/// Keys of the appSettings entries that GetConfigParam reads and SetConfigParam writes;
		/// both methods use these same constants, so renaming one makes values saved under the old
		/// key unreadable and they fall back to defaults.
		/// </summary>
		private const string _RegOpzFName = "ParamFamilyName";
		private const string _RegOpzEName = "ParamElementName";
		private const string _RegOpzECommento = "ParamElementCommento";
		private const string _RegOpzECosto = "ParamElementCosto";
		/// <summary>
		/// Backs the RL property; nothing in this class reads it besides that property.
		/// </summary>
		private static CSReviLink _ReviLink;
		private static Document _DocumActive;
		private static UIControlledApplication _UIControlledApp;
		public static bool IsClosing = false;
		/// <summary>
		/// Maps each ParametriMosaicoBit to the name of the element parameter that carries it. It
		/// is filled once by the static constructor and only read afterwards through
		/// GetParametroMosaicoName.
		/// </summary>
		private static Dictionary<ParametriMosaicoBit, string> _ParametriMosaicoName = null;

		/// <summary>
		/// Runs once, before the first use of any static member. Dictionary.Add throws on a
		/// duplicate key, and an exception here becomes a TypeInitializationException that makes
		/// every later access to CSGlobals fail.
		/// </summary>
		static CSGlobals()
		{
			_ParametriMosaicoName = new Dictionary<ParametriMosaicoBit, string>();
			_ParametriMosaicoName.Add(ParametriMosaicoBit.Costo, "Mosaico - Costo");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementCommento, "Mosaico - Commento Elementi");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementEPCod, "Mosaico - EP Codice");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementName, "Mosaico - Riferimenti Elementi");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementPrezzari, "Mosaico - Prezzari Elementi");
			// Type-level names are derived from their element-level counterparts, so the element
			// entry must already be in the dictionary. Moving this Add above the ElementEPCod line
			// would throw KeyNotFoundException inside the static constructor. The same ordering
			// rule holds for every later GetParametriMosaicoTypeName call.
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyEPCod, GetParametriMosaicoTypeName(_ParametriMosaicoName[ParametriMosaicoBit.ElementEPCod]));
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyName, "Mosaico - Riferimenti Tipi");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyPrezzari, "Mosaico - Prezzari Tipi");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.UniqueId, "Mosaico - UniqueId");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementEPCodDesc, "Mosaico - EP Codice Descrizione");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyEPCodDesc, GetParametriMosaicoTypeName(_ParametriMosaicoName[ParametriMosaicoBit.ElementEPCodDesc]));
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyPrezzariRif, "Mosaico - Prezzari Rif Tipi");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementPrezzariRif, "Mosaico - Prezzari Rif Elementi");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.TAG, "Mosaico - TAG");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementCapCodDesc, "Mosaico - Capitolato Codice Descrizione");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementCapCodStampaDesc, "Mosaico - Capitolato Codice stampa Descrizione");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyCapCodDesc, GetParametriMosaicoTypeName(_ParametriMosaicoName[ParametriMosaicoBit.ElementCapCodDesc]));
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyCapCodStampaDesc, GetParametriMosaicoTypeName(_ParametriMosaicoName[ParametriMosaicoBit.ElementCapCodStampaDesc]));
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementCapCod, "Mosaico - Capitolato Codice");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyCapCod, GetParametriMosaicoTypeName(_ParametriMosaicoName[ParametriMosaicoBit.ElementCapCod]));
			_ParametriMosaicoName.Add(ParametriMosaicoBit.ElementCapCodStampa, "Mosaico - Capitolato Codice Stampa");
			_ParametriMosaicoName.Add(ParametriMosaicoBit.FamilyCapCodStampa, GetParametriMosaicoTypeName(_ParametriMosaicoName[ParametriMosaicoBit.ElementCapCodStampa]));
		}
		/// <summary>
		/// Appends " (T)" to an element parameter name to get the type-level name: "Costo" becomes
		/// "Costo (T)". A null input gives " (T)", because string.Format writes null arguments as
		/// empty text.
		/// </summary>
		public static string GetParametriMosaicoTypeName(string parElementName)
		{
			return string.Format("{0} (T)", parElementName);
		}
		/// <summary>
		/// Rewrites parameter references in strArts from old names to new names, each key and value
		/// wrapped in double quotes. With {"A" -&gt; "B"}, the text "A"*2 becomes "B"*2, while a
		/// bare A without quotes stays untouched. Null or empty text is left as is. Replacements
		/// run one after another in dictionary enumeration order, so a value that equals another
		/// key can be rewritten again by a later pair.
		/// </summary>
		public static void ReplaceArtsParamsTo(ref string strArts, Dictionary<string, string> mappElParams)
		{
			if (!string.IsNullOrEmpty(strArts))
			{
				foreach (KeyValuePair<string, string> itemkeyvalue in mappElParams)
				{
					// Pairs that map a name to itself would change nothing, so they are skipped.
					if (itemkeyvalue.Key != itemkeyvalue.Value)
					{
						// Matching only the quoted form keeps a name from being replaced inside a
						// longer, different name. "A" does not hit "AB" because the closing quote
						// must follow immediately.
						strArts = strArts.Replace(string.Format("\"{0}\"", itemkeyvalue.Key),
									string.Format("\"{0}\"", itemkeyvalue.Value));
					}
				}

			}
		}
		/// <summary>
		/// Replaces each quoted parameter name in strArtInfo with that parameter's value, walking
		/// ParamArray in list order. Doubles are formatted with CSReviLink.Culture and other values
		/// with ToString. In every value the culture's decimal separator is then replaced by the
		/// two characters backslash and d. This is the step that turns formula text containing
		/// quoted names into text with numbers.
		/// </summary>
		public static void ProcessArtsFormule(ref string strArtInfo, List<RevitPropInfo2> ParamArray)
		{
			string strElNameQ;
			string strElVal;
			// Read once before the loop; the same separator is replaced in every value, whether it
			// came from a double or from a string.
			string strDecSep = CSReviLink.Culture.NumberFormat.NumberDecimalSeparator;
			foreach (RevitPropInfo2 _ParamElemItem in ParamArray)
			{
				strElNameQ = string.Format("\"{0}\"", _ParamElemItem.strPName);
				strElVal = "";
				if (_ParamElemItem.objPValue != null)
				{
					if (_ParamElemItem.objPValue is double)
					{
						// Formatting with the add-in's culture rather than the thread culture
						// fixes which decimal separator appears. For a culture using a comma, 12.5
						// becomes "12,5".
						strElVal = string.Format(CSReviLink.Culture, "{0}", (double)_ParamElemItem.objPValue);
					}
					else
					{
						strElVal = _ParamElemItem.objPValue.ToString();
					}
					// Continuing the example, "12,5" becomes 12\d5, so "Length"*2 in the text ends
					// up as 12\d5*2. A string value containing the separator character is
					// rewritten the same way.
					strElVal = strElVal.Replace(strDecSep, "\\d");
				}
				// A parameter whose value is null still runs this Replace with an empty string, so
				// its quoted name is removed from the text rather than left in place.
				strArtInfo = strArtInfo.Replace(strElNameQ, strElVal);
			}
		}
		/// <summary>
		/// Converts text to an int, returning 0 when the text cannot be converted.
		/// </summary>
		public static int ParseStringToInt(string strVal)
		{
			int _int_Val = 0;
			try
			{
				// Parsing uses the current thread culture. "abc" (FormatException), "12.5"
				// (FormatException) and "3000000000" (OverflowException) all land in the empty
				// catch and give 0, and Convert.ToInt32(null) returns 0 without throwing. A real 0
				// and a failed parse therefore look the same to the caller.
				_int_Val = Convert.ToInt32(strVal);
			}
			catch (Exception)
			{
			}

			return _int_Val;
		}
		/// <summary>
		/// Converts text to a double using en-US number rules whatever the user's locale, returning
		/// 0 on failure.
		/// </summary>
		public static double ParseStringToDouble(string strVal)
		{
			double _Double_Val = 0;
			// The false argument ignores user overrides of the en-US settings. A dot is the
			// decimal separator and a comma is a group separator, so "1,250.5" gives 1250.5. A new
			// CultureInfo is built on every call.
			System.Globalization.CultureInfo _culture2 = new System.Globalization.CultureInfo("en-US", false);
			NumberFormatInfo _nfi2 = _culture2.NumberFormat;
			try
			{
				// A null string converts to 0, and text that cannot be parsed or is out of range
				// is swallowed by the catch, so 0 is also the failure value.
				_Double_Val = Convert.ToDouble(strVal, _nfi2);
			}
			catch (Exception)
			{
			}

			return _Double_Val;
		}
		/// <summary>
		/// Opens a registry subkey under Parent, creating it when it does not exist. Returns null
		/// when Parent is null or strKey is empty. The caller owns the returned RegistryKey and
		/// must dispose of it.
		/// </summary>
		private static RegistryKey OpenOrCreateRegKey(RegistryKey Parent, string strKey, bool bToWrite)
		{
			RegistryKey _hKey = null;
			if (Parent != null && strKey.Length > 0)
			{
				_hKey = Parent.OpenSubKey(strKey, bToWrite);
				if (_hKey == null)
				{
					// Reached only when OpenSubKey found nothing. A key created here is writable
					// even if bToWrite was false, because CreateSubKey opens with write access.
					_hKey = Parent.CreateSubKey(strKey);
				}
			}
			return _hKey;
		}
		/// <summary>
		/// Returns null for a bit that has no entry in the map, instead of throwing. Callers that
		/// pass the result on as a parameter name, such as SetMosaicoParameter, then find no match
		/// and do nothing.
		/// </summary>
		public static string GetParametroMosaicoName(ParametriMosaicoBit parMosBit)
		{
			if (!_ParametriMosaicoName.ContainsKey(parMosBit))
			{
				return null;
			}
			return _ParametriMosaicoName[parMosBit];
		}
		/// <summary>
		/// Fills the four ref strings from appSettings in the executing assembly's configuration.
		/// It returns true on success. On any exception it shows a TaskDialog and returns false,
		/// and the defaults set at the start are left in the ref strings.
		/// </summary>
		public static bool GetConfigParam(ref string strFamilyName, ref string strElementName, ref string strElementCommento, ref string strCosto)
		{
			// Defaults are written before the try, so callers get usable names even when reading
			// fails or a key is missing.
			strFamilyName = "Descrizione";
			strElementName = "Commenti";
			strElementCommento = "";
			strCosto = "Costo";
			try
			{
				// OpenExeConfiguration with the assembly path opens the .config file that sits
				// next to the add-in assembly, not the host program's configuration. The file is
				// reopened on every call, so values saved by SetConfigParam are seen on the next
				// read.
				Configuration _workingConfig = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
				if (_workingConfig.AppSettings != null)
				{
					// A key that exists with an empty value counts as absent and keeps the
					// default. For example, if SetConfigParam stored "" for strCosto, this method
					// still returns "Costo".
					if ((_workingConfig.AppSettings.Settings[_RegOpzFName] != null) &&
						(!string.IsNullOrEmpty(_workingConfig.AppSettings.Settings[_RegOpzFName].Value)))
					{
						strFamilyName = _workingConfig.AppSettings.Settings[_RegOpzFName].Value;
					}
					if ((_workingConfig.AppSettings.Settings[_RegOpzEName] != null) &&
						(!string.IsNullOrEmpty(_workingConfig.AppSettings.Settings[_RegOpzEName].Value)))
					{
						strElementName = _workingConfig.AppSettings.Settings[_RegOpzEName].Value;
					}
					if ((_workingConfig.AppSettings.Settings[_RegOpzECommento] != null) &&
						(!string.IsNullOrEmpty(_workingConfig.AppSettings.Settings[_RegOpzECommento].Value)))
					{
						strElementCommento = _workingConfig.AppSettings.Settings[_RegOpzECommento].Value;
					}
					if ((_workingConfig.AppSettings.Settings[_RegOpzECosto] != null) &&
						(!string.IsNullOrEmpty(_workingConfig.AppSettings.Settings[_RegOpzECosto].Value)))
					{
						strCosto = _workingConfig.AppSettings.Settings[_RegOpzECosto].Value;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				// The dialog reports the failure to the user, and the method falls through to
				// return false.
				TaskDialog ErrDialog = new TaskDialog("Configurazione Mosaico");
				ErrDialog.MainInstruction = "Configurazione Mosaico";
				ErrDialog.MainContent = "Si è verificato un errore durante il salvataggio nel registro:\r\n" + ex.Message;
				ErrDialog.Show();
			}
			return false;
		}
		/// <summary>
		/// Writes newStr into the element parameter named for parBit. The parameter is found by
		/// exact definition name through GetElemParameter. If no such parameter exists, nothing
		/// happens.
		/// </summary>
		internal static void SetMosaicoParameter(Element elm, ParametriMosaicoBit parBit, string newStr)
		{
			string sKey = GetParametroMosaicoName(parBit);
			Parameter _pNew = null;
			if (GetElemParameter(elm, sKey, out _pNew))
			{
				// Compares before writing, so an unchanged value causes no write; Parameter.Set
				// must run inside an open transaction.
				bool _bNeedChange = !(_pNew.AsString() == newStr);
				if (_pNew.IsReadOnly == false)
				{
					if (_bNeedChange)
					{
						_pNew.Set(newStr);
					}
				}
			}
		}
		/// <summary>
		/// Stores the four parameter names in the add-in's .config appSettings, adding missing keys
		/// and overwriting existing ones. It returns true after saving. It returns false after
		/// showing a dialog when the section is read-only or any step throws.
		/// </summary>
		public static bool SetConfigParam(
			string strFamilyName,
			string strElementName,
			string strElementCommento,
			string strCosto)
		{
			try
			{
				Configuration _workingConfig = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);

				// The read-only check comes before any change, so nothing is modified or saved
				// when the section cannot be written.
				if (_workingConfig.AppSettings.IsReadOnly())
				{
					TaskDialog ErrDialog1 = new TaskDialog("Configurazione Mosaico");
					ErrDialog1.MainInstruction = "Configurazione Mosaico";
					ErrDialog1.MainContent = "I parametri non possono essere salvati in quanto a sola lettura (privilegi insufficienti?)";
					ErrDialog1.Show();
					return false;
				}
				// Each key is handled the same way: the collection indexer returns null for a
				// missing key, and that is the case where Add is used instead of setting Value.
				// Empty strings are stored as given.
				if (_workingConfig.AppSettings.Settings[_RegOpzFName] == null)
				{
					_workingConfig.AppSettings.Settings.Add(_RegOpzFName, strFamilyName);
				}
				else
				{
					_workingConfig.AppSettings.Settings[_RegOpzFName].Value = strFamilyName;
				}
				if (_workingConfig.AppSettings.Settings[_RegOpzEName] == null)
				{
					_workingConfig.AppSettings.Settings.Add(_RegOpzEName, strElementName);
				}
				else
				{
					_workingConfig.AppSettings.Settings[_RegOpzEName].Value = strElementName;
				}
				if (_workingConfig.AppSettings.Settings[_RegOpzECommento] == null)
				{
					_workingConfig.AppSettings.Settings.Add(_RegOpzECommento, strElementCommento);
				}
				else
				{
					_workingConfig.AppSettings.Settings[_RegOpzECommento].Value = strElementCommento;
				}
				if (_workingConfig.AppSettings.Settings[_RegOpzECosto] == null)
				{
					_workingConfig.AppSettings.Settings.Add(_RegOpzECosto, strCosto);
				}
				else
				{
					_workingConfig.AppSettings.Settings[_RegOpzECosto].Value = strCosto;
				}
				// Modified mode writes only the settings that changed. A failure to write the
				// file, for example a permission error, is caught below and reported.
				_workingConfig.Save(ConfigurationSaveMode.Modified);
				// Discards the cached appSettings section held by ConfigurationManager, so a later
				// read through ConfigurationManager reloads it from disk.
				ConfigurationManager.RefreshSection("appSettings");
				return true;
			}
			catch (Exception ex)
			{
				TaskDialog ErrDialog = new TaskDialog("Configurazione Mosaico");
				ErrDialog.MainInstruction = "Configurazione Mosaico";
				ErrDialog.MainContent = "Si è verificato un errore durante il salvataggio dei parametri:\r\n" + ex.Message;
				ErrDialog.Show();
			}
			return false;

		}
		/// <summary>
		/// Reads and writes _ReviLink; the value is whatever outside code last assigned, null until
		/// then.
		/// </summary>
		public static CSReviLink RL
		{
			get { return _ReviLink; }
			set { _ReviLink = value; }
		}
		public static UIControlledApplication UIControlledApp
		{
			get { return _UIControlledApp; }
			set { _UIControlledApp = value; }
		}
		public static UIApplication UIRevitApp
		{
			get { return _UIRevitApp; }
			set { _UIRevitApp = value; }
		}
		/// <summary>
		/// The document used by GetRootFamily and GetMaterialsAreaVolumeAttribData; those methods
		/// fail on a null reference if it has not been set.
		/// </summary>
		public static Document ActiveDocument
		{
			get { return _DocumActive; }
			set { _DocumActive = value; }
		}
		public static Autodesk.Revit.ApplicationServices.Application RevitApp
		{
			get { return _RevitApp; }
			set { _RevitApp = value; }
		}
		public static Selection RevitSel
		{
			get { return _SelectedSet; }
			set { _SelectedSet = value; }
		}
		public static UIDocument UIRevitDoc
		{
			get { return _UIDocument; }
			set { _UIDocument = value; }
		}
		/// <summary>
		/// Returns the text of the element's ELEM_FAMILY_PARAM parameter. If that is null or empty
		/// it returns the category name, and if there is no category it returns "". A null element
		/// gives "".
		/// </summary>
		public static string GetFamilyName(Element Elem)
		{
			string strFamilyName = "";
			if (Elem != null)
			{
				BuiltInParameter _prFamilyName = BuiltInParameter.ELEM_FAMILY_PARAM;
				try
				{
					// If get_Parameter returns null, the AsString call throws. The empty catch
					// then returns "", skipping the category fallback.
					strFamilyName = Elem.get_Parameter(_prFamilyName).AsString();
					if (string.IsNullOrEmpty(strFamilyName))
					{
						Category CurrCateg = Elem.Category;
						if (CurrCateg != null)
						{
							strFamilyName = CurrCateg.Name;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return strFamilyName;
		}
		/// <summary>
		/// Builds the full category path by walking up Parent links, writing the outermost category
		/// first with " - " between levels. A category "Tag" whose parent is "Doors" gives "Doors -
		/// Tag". A null category gives "".
		/// </summary>
		public static string GetCategoryName(Category ctg)
		{
			string retName = "";
			while (ctg != null)
			{
				if (retName.Length > 0)
				{
					// Each parent is prepended, because the walk starts at the innermost category
					// and moves outward.
					retName = retName.Insert(0, ctg.Name + " - ");
				}
				else
				{
					retName = ctg.Name;
				}

				ctg = ctg.Parent;
			}
			return retName;
		}
		/// <summary>
		/// Appends strToAdd on a new line ending in CR LF. Null or empty strResult is replaced
		/// outright, so no blank first line appears. With strResult "a", adding "b" gives "a\r\nb".
		/// </summary>
		public static void AppendCrFfString(ref string strResult, string strToAdd)
		{
			if (string.IsNullOrEmpty(strResult))
			{
				strResult = strToAdd;
			}
			else
			{
				strResult += "\r\n" + strToAdd;
			}
		}
		/// <summary>
		/// Looks up the add-in's parameter on an element through
		/// CSCache.CSElemCache.GetMosaicoParameter, passing the element's ordered parameters and
		/// IsElement unchanged. It returns false and a null MosParam for a null element or one that
		/// IsElementoAssociable rejects; otherwise it returns whatever the cache call returns.
		/// </summary>
		public static bool GetMosaicoParameters(Element Elm,
												out Parameter MosParam,
												bool? IsElement = null)
		{
			bool retCalcolo = false;
			MosParam = null;
			if (Elm != null)
			{
				if (IsElementoAssociable(Elm))
				{
					retCalcolo = CSCache.CSElemCache.GetMosaicoParameter(Elm.GetOrderedParameters(), out MosParam, IsElement);
				}
			}
			return retCalcolo;
		}
		/// <summary>
		/// Reads a parameter's string value by name through ParametersMap. It returns false for a
		/// null element or empty name, for a name not in the map, and for a parameter with no
		/// value. In those cases value keeps whatever the caller passed in.
		/// </summary>
		public static bool GetElemParameterAsString(Element elem, string parameterName, ref string value)
		{
			if (elem == null ||
				string.IsNullOrEmpty(parameterName))
			{
				return false;
			}
			else
			{
				// Contains is checked first so that a missing name is reported as false rather
				// than read through the indexer.
				if (elem.ParametersMap.Contains(parameterName))
				{
					Parameter _p = elem.ParametersMap[parameterName];
					if (_p != null)
					{
						// HasValue false means no value has been assigned. This is reported as not
						// found, so the caller cannot tell it apart from a missing parameter.
						if (_p.HasValue)
						{
							value = _p.AsString();
							return true;
						}
					}
				}
				return false;

			}
		}
		/// <summary>
		/// Finds a built-in parameter by scanning every parameter of the element and matching the
		/// BuiltInParameter of its InternalDefinition. It returns the first match that has a value.
		/// A matching parameter without a value is skipped, so the scan goes on. The element must
		/// not be null, since it is enumerated without a check.
		/// </summary>
		public static bool GetElemParameterAsString(Element elem, BuiltInParameter parameterEnum, ref string value)
		{
			// A linear scan over all parameters, run once per call.
			foreach (Autodesk.Revit.DB.Parameter item in elem.Parameters)
			{
				if (item.Definition != null &&
					item.Definition is Autodesk.Revit.DB.InternalDefinition &&
					(item.Definition as Autodesk.Revit.DB.InternalDefinition).BuiltInParameter == parameterEnum)
				{
					if (item.HasValue)
					{
						value = item.AsString();
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Converts a value from Revit internal units to the given unit. Results in metric length,
		/// area and volume units (metre, centimetre, millimetre and their square and cubic forms)
		/// are rounded to 8 decimals. All other units are returned unrounded.
		/// </summary>
		public static double ConvertFromInternalUnits(double val, ForgeTypeId unitTypeId)
		{
			double _val = UnitUtils.ConvertFromInternalUnits(val, unitTypeId);
			// Rounding removes the tail that the conversion factors leave behind. A result such as
			// 2.9999999999999996 m becomes 3, which keeps numbers substituted into formula text
			// short and exact-looking.
			if (unitTypeId == UnitTypeId.Meters ||
				unitTypeId == UnitTypeId.Centimeters ||
				unitTypeId == UnitTypeId.Millimeters)
			{
				return Math.Round(_val, 8);
			}
			if (unitTypeId == UnitTypeId.SquareMeters ||
				unitTypeId == UnitTypeId.SquareCentimeters ||
				unitTypeId == UnitTypeId.SquareMillimeters)
			{
				return Math.Round(_val, 8);
			}
			if (unitTypeId == UnitTypeId.CubicMeters ||
				unitTypeId == UnitTypeId.CubicCentimeters ||
				unitTypeId == UnitTypeId.CubicMillimeters)
			{
				return Math.Round(_val, 8);
			}
			return _val;
		}
		/// <summary>
		/// Finds a parameter by exact, case-sensitive definition name by scanning elem.Parameters.
		/// It returns the first match, so if two parameters share a name, the one enumerated first
		/// wins. A null element, a null name or no match gives false with elemParam null.
		/// </summary>
		public static bool GetElemParameter(Element elem, string parameterName, out Parameter elemParam)
		{
			elemParam = null;
			if (elem == null)
			{
				return false;
			}
			else
			{
				foreach (Parameter p in elem.Parameters)
				{
					if (p.Definition != null)
					{
						string _sDefName = p.Definition.Name;
						// Plain string equality, so "costo" does not match "Costo" and no trimming
						// is done.
						if (parameterName == _sDefName)
						{
							elemParam = p;
							return true;
						}
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Decides whether an element can carry the add-in's parameters. The element's exact type
		/// must pass IsTipoElementoAssociable. It needs a category that allows bound parameters,
		/// must pass Ext_IsVisibleByUser, and must already expose the ElementName or the FamilyName
		/// parameter. Any failed check returns false at once.
		/// </summary>
		public static bool IsElementoAssociable(
		Element elem)
		{
			// The type check runs first and dereferences elem through GetTipoElemento, so a null
			// element throws here rather than returning false.
			if (!IsTipoElementoAssociable(GetTipoElemento(elem)))
			{
				return false;
			}
			if (elem.Category == null)
			{
				return false;
			}
			// Categories that do not allow bound parameters cannot hold project parameters, so
			// elements in them are excluded before the parameter lookup.
			if (!elem.Category.AllowsBoundParameters)
			{
				return false;
			}
			if (!elem.Ext_IsVisibleByUser())
			{
				return false;
			}
			string sKeyNameEl = GetParametroMosaicoName(ParametriMosaicoBit.ElementName);
			string sKeyCodeEP = GetParametroMosaicoName(ParametriMosaicoBit.FamilyName);
			// At least one of the two names must be present; an element exposing only other
			// parameters from _ParametriMosaicoName is still rejected.
			if (!elem.ParametersMap.Contains(sKeyNameEl) &&
				!elem.ParametersMap.Contains(sKeyCodeEP))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Works as a blocklist. The listed kinds return false, and every other value, including
		/// TEElement, walls (TEHOW) and family instances (TEIFI), returns true. An enum member
		/// added later is therefore associable unless it is added to this list.
		/// </summary>
		public static bool IsTipoElementoAssociable(TipoElemento ElemTipo)
		{
			switch (ElemTipo)
			{
				// TEUnknow is blocked, and GetTipoElemento returns it for any runtime type missing
				// from its switch. So an element class that is not mapped there is never
				// associable, whatever its category.
				case TipoElemento.TEUnknow:
				case TipoElemento.TEAADL:
				case TipoElemento.TEAADS:
				case TipoElemento.TEAMEAM:
				case TipoElemento.TEAMD:
				case TipoElemento.TEAMSD:
				case TipoElemento.TEAMZ:
				case TipoElemento.TEASFM:
				case TipoElemento.TEAS:
				case TipoElemento.TEBA:
				case TipoElemento.TELINA:
				case TipoElemento.TERADA:
				case TipoElemento.TEBP:
				case TipoElemento.TEBS:
				case TipoElemento.TEBC:
				case TipoElemento.TECUREDCDL:
				case TipoElemento.TECUREMCML:
				case TipoElemento.TEDESO:
				case TipoElemento.TED:
				case TipoElemento.TEEEDFD:
				case TipoElemento.TEEELC:
				case TipoElemento.TEEPST:
				case TipoElemento.TEETBST:
				case TipoElemento.TEETDT:
				case TipoElemento.TEETDTSDT:
				case TipoElemento.TEETDST:
				case TipoElemento.TEETIT:
				case TipoElemento.TEETTRT:
				case TipoElemento.TEETVT:
				case TipoElemento.TEETWMT:
				case TipoElemento.TEETWT:
				case TipoElemento.TEETLATAS:
				case TipoElemento.TEETLATASGT:
				case TipoElemento.TEETLATASLT:
				case TipoElemento.TEETLATASTET:
				case TipoElemento.TEETLATASTETTNT:
				case TipoElemento.TEETMEPBC:
				case TipoElemento.TEETMTT:
				case TipoElemento.TEETFT:
				case TipoElemento.TEETPCT:
				case TipoElemento.TEETPMT:
				case TipoElemento.TEETPST:
				case TipoElemento.TEETPC:
				case TipoElemento.TEETRL:
				case TipoElemento.TEETSL:
				case TipoElemento.TEETRCT:
				case TipoElemento.TEETSCT:
				case TipoElemento.TEETTP:
				case TipoElemento.TEEMK:
				case TipoElemento.TEEDGNS:
				case TipoElemento.TEEXDWGS:
				case TipoElemento.TEEXSDS:
				case TipoElemento.TEFS:
				case TipoElemento.TEFBF:
				case TipoElemento.TEFPE:
				case TipoElemento.TEFE:
				case TipoElemento.TEFEPFE:
				case TipoElemento.TEFESFE:
				case TipoElemento.TEGS:
				case TipoElemento.TEG:
				case TipoElemento.TEHOCGL:
				case TipoElemento.TEIT:
				case TipoElemento.TEITFRSS:
				case TipoElemento.TEII:
				case TipoElemento.TEIPCI:
				case TipoElemento.TEIPRJL:
				case TipoElemento.TEIRLI:
				case TipoElemento.TEL:
				case TipoElemento.TELPE:
				case TipoElemento.TEM:
				case TipoElemento.TEZ:
				case TipoElemento.TEMSG:
				case TipoElemento.TENUMSY:
				case TipoElemento.TEO:
				case TipoElemento.TEP:
				case TipoElemento.TEPRJI:
				case TipoElemento.TEPRJU:
				case TipoElemento.TEPRJL:
				case TipoElemento.TEPOSE:
				case TipoElemento.TEPOSL:
				case TipoElemento.TEREFPL:
				case TipoElemento.TEREFPO:
				case TipoElemento.TESHSI:
				case TipoElemento.TESKTBS:
				case TipoElemento.TESKTP:
				case TipoElemento.TESPATECP:
				case TipoElemento.TESETG:
				case TipoElemento.TESETGRT:
				case TipoElemento.TESETGAT:
				case TipoElemento.TESETGMST:
				case TipoElemento.TESAL:
				case TipoElemento.TESAM:
				case TipoElemento.TESAMAMS:
				case TipoElemento.TESL:
				case TipoElemento.TESLAL:
				case TipoElemento.TESLLL:
				case TipoElemento.TESLPL:
				case TipoElemento.TESLCA:
				case TipoElemento.TESLCO:
				case TipoElemento.TESLN:
				case TipoElemento.TESLU:
				case TipoElemento.TESASS:
				case TipoElemento.TETETN:
				case TipoElemento.TEV:
				case TipoElemento.TEVTV:
				case TipoElemento.TEVTVPSV:
				case TipoElemento.TEVV3D:
				case TipoElemento.TEVVD:
				case TipoElemento.TEVVDIW:
				case TipoElemento.TEVVP:
				case TipoElemento.TEVVSK:
				case TipoElemento.TEVVSE:
				case TipoElemento.TEVVSH:
				case TipoElemento.TEVWP:
				case TipoElemento.TEVSS:
				case TipoElemento.TEWDS:
					return false;
				// Reached by all kinds not listed above, including the ElementType kinds that are
				// not in the list, such as TEETHOAWT for wall types.
				default:
					return true;
			}
		}
		/// <summary>
		/// Classifies an element by the full name of its exact runtime type. It returns TEUnknow
		/// for any type not listed. A null element throws.
		/// </summary>
		public static TipoElemento GetTipoElemento(Element Elmm)
		{
			TipoElemento _tpElemento = TipoElemento.TEUnknow;
			// Matching is by exact type name, not inheritance. A subclass that is not listed gets
			// TEUnknow, even when its base class is listed.
			switch (Elmm.GetType().FullName)
			{
				// Only objects whose runtime type is the Element base class itself land here;
				// derived types need their own case.
				case "Autodesk.Revit.DB.Element":
					_tpElemento = TipoElemento.TEElement;
					break;
				case "Autodesk.Revit.DB.Analysis.AnalysisDisplayLegend":
					_tpElemento = TipoElemento.TEAADL;
					break;
				case "Autodesk.Revit.DB.Analysis.AnalysisDisplayStyle":
					_tpElemento = TipoElemento.TEAADS;
					break;
				case "Autodesk.Revit.DB.Analysis.MassEnergyAnalyticalModel":
					_tpElemento = TipoElemento.TEAMEAM;
					break;
				case "Autodesk.Revit.DB.Analysis.MassLevelData":
					_tpElemento = TipoElemento.TEAMD;
					break;
				case "Autodesk.Revit.DB.Analysis.MassSurfaceData":
					_tpElemento = TipoElemento.TEAMSD;
					break;
				case "Autodesk.Revit.DB.Analysis.MassZone":
					_tpElemento = TipoElemento.TEAMZ;
					break;
				case "Autodesk.Revit.DB.Analysis.SpatialFieldManager":
					_tpElemento = TipoElemento.TEASFM;
					break;
				case "Autodesk.Revit.DB.Architecture.ContinuousRail":
					_tpElemento = TipoElemento.TECR;
					break;
				case "Autodesk.Revit.DB.Architecture.HandRail":
					_tpElemento = TipoElemento.TECRHR;
					break;
				case "Autodesk.Revit.DB.Architecture.TopRail":
					_tpElemento = TipoElemento.TECRTR;
					break;
				case "Autodesk.Revit.DB.Architecture.Railing":
					_tpElemento = TipoElemento.TERL;
					break;
				case "Autodesk.Revit.DB.Architecture.Stairs":
					_tpElemento = TipoElemento.TEST;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsLanding":
					_tpElemento = TipoElemento.TESTL;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsPath":
					_tpElemento = TipoElemento.TESTP;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsRun":
					_tpElemento = TipoElemento.TESTR;
					break;
				case "Autodesk.Revit.DB.AreaScheme":
					_tpElemento = TipoElemento.TEAS;
					break;
				case "Autodesk.Revit.DB.AssemblyInstance":
					_tpElemento = TipoElemento.TEAI;
					break;
				case "Autodesk.Revit.DB.BaseArray":
					_tpElemento = TipoElemento.TEBA;
					break;
				case "Autodesk.Revit.DB.LinearArray":
					_tpElemento = TipoElemento.TELINA;
					break;
				case "Autodesk.Revit.DB.RadialArray":
					_tpElemento = TipoElemento.TERADA;
					break;
				case "Autodesk.Revit.DB.BasePoint":
					_tpElemento = TipoElemento.TEBP;
					break;
				case "Autodesk.Revit.DB.BeamSystem":
					_tpElemento = TipoElemento.TEBS;
					break;
				case "Autodesk.Revit.DB.BoundaryConditions":
					_tpElemento = TipoElemento.TEBC;
					break;
				case "Autodesk.Revit.DB.CombinableElement":
					_tpElemento = TipoElemento.TECE;
					break;
				case "Autodesk.Revit.DB.GenericForm":
					_tpElemento = TipoElemento.TECEGF;
					break;
				case "Autodesk.Revit.DB.Blend":
					_tpElemento = TipoElemento.TECEGFB;
					break;
				case "Autodesk.Revit.DB.Extrusion":
					_tpElemento = TipoElemento.TECEGFE;
					break;
				case "Autodesk.Revit.DB.Form":
					_tpElemento = TipoElemento.TECEGFF;
					break;
				case "Autodesk.Revit.DB.Revolution":
					_tpElemento = TipoElemento.TECEGFR;
					break;
				case "Autodesk.Revit.DB.Sweep":
					_tpElemento = TipoElemento.TECEGFS;
					break;
				case "Autodesk.Revit.DB.SweptBlend":
					_tpElemento = TipoElemento.TECEGFSB;
					break;
				case "Autodesk.Revit.DB.GeomCombination":
					_tpElemento = TipoElemento.TECEGC;
					break;
				case "Autodesk.Revit.DB.ConnectorElement":
					_tpElemento = TipoElemento.TECONE;
					break;
				case "Autodesk.Revit.DB.Electrical.ElectricalConnector":
					_tpElemento = TipoElemento.TECONEEC;
					break;
				case "Autodesk.Revit.DB.Mechanical.DuctConnector":
					_tpElemento = TipoElemento.TECONEDC;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeConnector":
					_tpElemento = TipoElemento.TECONEPC;
					break;
				case "Autodesk.Revit.DB.Control":
					_tpElemento = TipoElemento.TEDC;
					break;
				case "Autodesk.Revit.DB.CurveElement":
					_tpElemento = TipoElemento.TECURE;
					break;
				case "Autodesk.Revit.DB.CurveByPoints":
					_tpElemento = TipoElemento.TECURECBP;
					break;
				case "Autodesk.Revit.DB.DetailCurve":
					_tpElemento = TipoElemento.TECUREDC;
					break;
				case "Autodesk.Revit.DB.DetailArc":
					_tpElemento = TipoElemento.TECUREDCDA;
					break;
				case "Autodesk.Revit.DB.DetailEllipse":
					_tpElemento = TipoElemento.TECUREDCDE;
					break;
				case "Autodesk.Revit.DB.DetailLine":
					_tpElemento = TipoElemento.TECUREDCDL;
					break;
				case "Autodesk.Revit.DB.DetailNurbSpline":
					_tpElemento = TipoElemento.TECUREDCDNS;
					break;
				case "Autodesk.Revit.DB.ModelCurve":
					_tpElemento = TipoElemento.TECUREMC;
					break;
				case "Autodesk.Revit.DB.ModelArc":
					_tpElemento = TipoElemento.TECUREMCMA;
					break;
				case "Autodesk.Revit.DB.ModelEllipse":
					_tpElemento = TipoElemento.TECUREMCME;
					break;
				case "Autodesk.Revit.DB.ModelHermiteSpline":
					_tpElemento = TipoElemento.TECUREMCMHS;
					break;
				case "Autodesk.Revit.DB.ModelLine":
					_tpElemento = TipoElemento.TECUREMCML;
					break;
				case "Autodesk.Revit.DB.ModelNurbSpline":
					_tpElemento = TipoElemento.TECUREMCMNS;
					break;
				case "Autodesk.Revit.DB.Structure.AreaReinforcementCurve":
					_tpElemento = TipoElemento.TECUREARC;
					break;
				case "Autodesk.Revit.DB.SymbolicCurve":
					_tpElemento = TipoElemento.TECURESC;
					break;
				case "Autodesk.Revit.DB.DesignOption":
					_tpElemento = TipoElemento.TEDESO;
					break;
				case "Autodesk.Revit.DB.Dimension":
					_tpElemento = TipoElemento.TED;
					break;
				case "Autodesk.Revit.DB.SpotDimension":
					_tpElemento = TipoElemento.TEDSD;
					break;
				case "Autodesk.Revit.DB.DividedPath":
					_tpElemento = TipoElemento.TEDPATH;
					break;
				case "Autodesk.Revit.DB.DividedSurface":
					_tpElemento = TipoElemento.TEDIVS;
					break;
				case "Autodesk.Revit.DB.Electrical.CableTrayConduitRunBase":
					_tpElemento = TipoElemento.TEECTCRB;
					break;
				case "Autodesk.Revit.DB.Electrical.CableTrayRun":
					_tpElemento = TipoElemento.TEECTCRBCTR;
					break;
				case "Autodesk.Revit.DB.Electrical.ConduitRun":
					_tpElemento = TipoElemento.TEECTCRBCR;
					break;
				case "Autodesk.Revit.DB.Electrical.ElectricalDemandFactorDefinition":
					_tpElemento = TipoElemento.TEEEDFD;
					break;
				case "Autodesk.Revit.DB.Electrical.ElectricalLoadClassification":
					_tpElemento = TipoElemento.TEEELC;
					break;
				case "Autodesk.Revit.DB.Electrical.PanelScheduleSheetInstance":
					_tpElemento = TipoElemento.TEEPSSI;
					break;
				case "Autodesk.Revit.DB.Electrical.PanelScheduleTemplate":
					_tpElemento = TipoElemento.TEEPST;
					break;
				case "Autodesk.Revit.DB.ElementType":
					_tpElemento = TipoElemento.TEET;
					break;
				case "Autodesk.Revit.DB.Analysis.ConceptualConstructionType":
					_tpElemento = TipoElemento.TEETACCT;
					break;
				case "Autodesk.Revit.DB.Architecture.ContinuousRailType":
					_tpElemento = TipoElemento.TEETACRT;
					break;
				case "Autodesk.Revit.DB.Architecture.HandRailType":
					_tpElemento = TipoElemento.TEETACRTHRT;
					break;
				case "Autodesk.Revit.DB.Architecture.TopRailType":
					_tpElemento = TipoElemento.TEETACRTTRT;
					break;
				case "Autodesk.Revit.DB.Architecture.CutMarkType":
					_tpElemento = TipoElemento.TEETACMT;
					break;
				case "Autodesk.Revit.DB.Architecture.RailingType":
					_tpElemento = TipoElemento.TEETART;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsLandingType":
					_tpElemento = TipoElemento.TEETASLT;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsPathType":
					_tpElemento = TipoElemento.TEETASPT;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsRunType":
					_tpElemento = TipoElemento.TEETASRT;
					break;
				case "Autodesk.Revit.DB.Architecture.StairsType":
					_tpElemento = TipoElemento.TETEAST;
					break;
				case "Autodesk.Revit.DB.AssemblyType":
					_tpElemento = TipoElemento.TEATY;
					break;
				case "Autodesk.Revit.DB.BeamSystemType":
					_tpElemento = TipoElemento.TEETBST;
					break;
				case "Autodesk.Revit.DB.CADLinkType":
					_tpElemento = TipoElemento.TEETDBCLT;
					break;
				case "Autodesk.Revit.DB.DimensionType":
					_tpElemento = TipoElemento.TEETDT;
					break;
				case "Autodesk.Revit.DB.SpotDimensionType":
					_tpElemento = TipoElemento.TEETDTSDT;
					break;
				case "Autodesk.Revit.DB.Electrical.DistributionSysType":
					_tpElemento = TipoElemento.TEETDST;
					break;
				case "Autodesk.Revit.DB.Electrical.InsulationType":
					_tpElemento = TipoElemento.TEETIT;
					break;
				case "Autodesk.Revit.DB.Electrical.TemperatureRatingType":
					_tpElemento = TipoElemento.TEETTRT;
					break;
				case "Autodesk.Revit.DB.Electrical.VoltageType":
					_tpElemento = TipoElemento.TEETVT;
					break;
				case "Autodesk.Revit.DB.Electrical.WireMaterialType":
					_tpElemento = TipoElemento.TEETWMT;
					break;
				case "Autodesk.Revit.DB.Electrical.WireType":
					_tpElemento = TipoElemento.TEETWT;
					break;
				case "Autodesk.Revit.DB.GroupType":
					_tpElemento = TipoElemento.TEETGT;
					break;
				case "Autodesk.Revit.DB.HostObjAttributes":
					_tpElemento = TipoElemento.TEETHOA;
					break;
				case "Autodesk.Revit.DB.BuildingPadType":
					_tpElemento = TipoElemento.TEETHOABPT;
					break;
				case "Autodesk.Revit.DB.CeilingType":
					_tpElemento = TipoElemento.TEETHOACT;
					break;
				case "Autodesk.Revit.DB.ContFootingType":
					_tpElemento = TipoElemento.TEETHOACFT;
					break;
				case "Autodesk.Revit.DB.CurtainSystemType":
					_tpElemento = TipoElemento.TEETHOACST;
					break;
				case "Autodesk.Revit.DB.FloorType":
					_tpElemento = TipoElemento.TEETHOAFT;
					break;
				case "Autodesk.Revit.DB.HostedSweepType":
					_tpElemento = TipoElemento.TEETHOAHST;
					break;
				case "Autodesk.Revit.DB.Architecture.FasciaType":
					_tpElemento = TipoElemento.TEETHOAHSTFT;
					break;
				case "Autodesk.Revit.DB.Architecture.GutterType":
					_tpElemento = TipoElemento.TEETHOAHSTGT;
					break;
				case "Autodesk.Revit.DB.SlabEdgeType":
					_tpElemento = TipoElemento.TEETHOAHSTSET;
					break;
				case "Autodesk.Revit.DB.MEPCurveType":
					_tpElemento = TipoElemento.TEETMEPCT;
					break;
				case "Autodesk.Revit.DB.Electrical.CableTrayType":
					_tpElemento = TipoElemento.TEETMEPCTCTT;
					break;
				case "Autodesk.Revit.DB.Electrical.ConduitType":
					_tpElemento = TipoElemento.TEETMEPCTCT;
					break;
				case "Autodesk.Revit.DB.Mechanical.DuctType":
					_tpElemento = TipoElemento.TEETMEPCTDT;
					break;
				case "Autodesk.Revit.DB.Mechanical.FlexDuctType":
					_tpElemento = TipoElemento.TEETMEPCTFDT;
					break;
				case "Autodesk.Revit.DB.Plumbing.FlexPipeType":
					_tpElemento = TipoElemento.TEETMEPCTFPT;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeType":
					_tpElemento = TipoElemento.TEETMEPCTPT;
					break;
				case "Autodesk.Revit.DB.RoofType":
					_tpElemento = TipoElemento.TEETHOART;
					break;
				case "Autodesk.Revit.DB.WallType":
					_tpElemento = TipoElemento.TEETHOAWT;
					break;
				case "Autodesk.Revit.DB.InsertableObject":
					_tpElemento = TipoElemento.TEETIO;
					break;
				case "Autodesk.Revit.DB.FamilySymbol":
					_tpElemento = TipoElemento.TEETIOFS;
					break;
				case "Autodesk.Revit.DB.AnnotationSymbolType":
					_tpElemento = TipoElemento.TEETIOFSAST;
					break;
				case "Autodesk.Revit.DB.Architecture.RoomTagType":
					_tpElemento = TipoElemento.TEETIOFSRTT;
					break;
				case "Autodesk.Revit.DB.AreaTagType":
					_tpElemento = TipoElemento.TEETIOFSATT;
					break;
				case "Autodesk.Revit.DB.Mechanical.SpaceTagType":
					_tpElemento = TipoElemento.TEETIOFSSTT;
					break;
				case "Autodesk.Revit.DB.MullionType":
					_tpElemento = TipoElemento.TEETIOFSMT;
					break;
				case "Autodesk.Revit.DB.PanelType":
					_tpElemento = TipoElemento.TEETIOFSPT;
					break;
				case "Autodesk.Revit.DB.Structure.TrussType":
					_tpElemento = TipoElemento.TEETIOFSTT;
					break;
				case "Autodesk.Revit.DB.LineAndTextAttrSymbol":
					_tpElemento = TipoElemento.TEETLATAS;
					break;
				case "Autodesk.Revit.DB.FilledRegionType":
					_tpElemento = TipoElemento.TEETLATASFRT;
					break;
				case "Autodesk.Revit.DB.GridType":
					_tpElemento = TipoElemento.TEETLATASGT;
					break;
				case "Autodesk.Revit.DB.LevelType":
					_tpElemento = TipoElemento.TEETLATASLT;
					break;
				case "Autodesk.Revit.DB.TextElementType":
					_tpElemento = TipoElemento.TEETLATASTET;
					break;
				case "Autodesk.Revit.DB.TextNoteType":
					_tpElemento = TipoElemento.TEETLATASTETTNT;
					break;
				case "Autodesk.Revit.DB.Mechanical.DuctInsulationType":
					_tpElemento = TipoElemento.TEETMDIT;
					break;
				case "Autodesk.Revit.DB.Mechanical.DuctLiningType":
					_tpElemento = TipoElemento.TEETMDLT;
					break;
				case "Autodesk.Revit.DB.Mechanical.MEPBuildingConstruction":
					_tpElemento = TipoElemento.TEETMEPBC;
					break;
				case "Autodesk.Revit.DB.MEPSystemType":
					_tpElemento = TipoElemento.TEETMEPCTST;
					break;
				case "Autodesk.Revit.DB.Mechanical.MechanicalSystemType":
					_tpElemento = TipoElemento.TEETMEPCTSTMST;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipingSystemType":
					_tpElemento = TipoElemento.TEETMEPCTSTPST;
					break;
				case "Autodesk.Revit.DB.ModelTextType":
					_tpElemento = TipoElemento.TEETMTT;
					break;
				case "Autodesk.Revit.DB.Plumbing.FluidType":
					_tpElemento = TipoElemento.TEETFT;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeConnectionType":
					_tpElemento = TipoElemento.TEETPCT;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeInsulationType":
					_tpElemento = TipoElemento.TEETPIT;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeMaterialType":
					_tpElemento = TipoElemento.TEETPMT;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeScheduleType":
					_tpElemento = TipoElemento.TEETPST;
					break;
				case "Autodesk.Revit.DB.PointCloudType":
					_tpElemento = TipoElemento.TEETPC;
					break;
				case "Autodesk.Revit.DB.RevitLinkType":
					_tpElemento = TipoElemento.TEETRL;
					break;
				case "Autodesk.Revit.DB.SiteLocation":
					_tpElemento = TipoElemento.TEETSL;
					break;
				case "Autodesk.Revit.DB.Structure.AnalyticalLinkType":
					_tpElemento = TipoElemento.TEETSALT;
					break;
				case "Autodesk.Revit.DB.Structure.AreaReinforcementType":
					_tpElemento = TipoElemento.TEETSART;
					break;
				case "Autodesk.Revit.DB.Structure.FabricAreaType":
					_tpElemento = TipoElemento.TEETSFAT;
					break;
				case "Autodesk.Revit.DB.Structure.FabricSheetType":
					_tpElemento = TipoElemento.TEETSFST;
					break;
				case "Autodesk.Revit.DB.Structure.FabricWireType":
					_tpElemento = TipoElemento.TEETSFWT;
					break;
				case "Autodesk.Revit.DB.Structure.LoadTypeBase":
					_tpElemento = TipoElemento.TEETLTB;
					break;
				case "Autodesk.Revit.DB.Structure.AreaLoadType":
					_tpElemento = TipoElemento.TEETLTBALT;
					break;
				case "Autodesk.Revit.DB.Structure.LineLoadType":
					_tpElemento = TipoElemento.TEETLTBLLT;
					break;
				case "Autodesk.Revit.DB.Structure.PointLoadType":
					_tpElemento = TipoElemento.TEETLTBPLT;
					break;
				case "Autodesk.Revit.DB.Structure.PathReinforcementType":
					_tpElemento = TipoElemento.TEETPRT;
					break;
				case "Autodesk.Revit.DB.Structure.RebarBarType":
					_tpElemento = TipoElemento.TEETRBT;
					break;
				case "Autodesk.Revit.DB.Structure.RebarCoverType":
					_tpElemento = TipoElemento.TEETRCT;
					break;
				case "Autodesk.Revit.DB.Structure.RebarHookType":
					_tpElemento = TipoElemento.TEETRHT;
					break;
				case "Autodesk.Revit.DB.Structure.RebarShape":
					_tpElemento = TipoElemento.TEETRS;
					break;
				case "Autodesk.Revit.DB.Structure.StructuralConnectionType":
					_tpElemento = TipoElemento.TEETSCT;
					break;
				case "Autodesk.Revit.DB.TilePattern":
					_tpElemento = TipoElemento.TEETTP;
					break;
				case "Autodesk.Revit.DB.ViewFamilyType":
					_tpElemento = TipoElemento.TEETVFT;
					break;
				case "Autodesk.Revit.DB.ElevationMarker":
					_tpElemento = TipoElemento.TEEMK;
					break;
				case "Autodesk.Revit.DB.ExportDGNSettings":
					_tpElemento = TipoElemento.TEEDGNS;
					break;
				case "Autodesk.Revit.DB.ExportDWGSettings":
					_tpElemento = TipoElemento.TEEXDWGS;
					break;
				case "Autodesk.Revit.DB.ExtensibleStorage.DataStorage":
					_tpElemento = TipoElemento.TEEXSDS;
					break;
				case "Autodesk.Revit.DB.FaceSplitter":
					_tpElemento = TipoElemento.TEFS;
					break;
				case "Autodesk.Revit.DB.FamilyBase":
					_tpElemento = TipoElemento.TEFB;
					break;
				case "Autodesk.Revit.DB.Family":
					_tpElemento = TipoElemento.TEFBF;
					break;
				case "Autodesk.Revit.DB.FilledRegion":
					_tpElemento = TipoElemento.TEFR;
					break;
				case "Autodesk.Revit.DB.FillPatternElement":
					_tpElemento = TipoElemento.TEFPE;
					break;
				case "Autodesk.Revit.DB.FilterElement":
					_tpElemento = TipoElemento.TEFE;
					break;
				case "Autodesk.Revit.DB.ParameterFilterElement":
					_tpElemento = TipoElemento.TEFEPFE;
					break;
				case "Autodesk.Revit.DB.SelectionFilterElement":
					_tpElemento = TipoElemento.TEFESFE;
					break;
				case "Autodesk.Revit.DB.GraphicsStyle":
					_tpElemento = TipoElemento.TEGS;
					break;
				case "Autodesk.Revit.DB.Grid":
					_tpElemento = TipoElemento.TEG;
					break;
				case "Autodesk.Revit.DB.Group":
					_tpElemento = TipoElemento.TEGRP;
					break;
				case "Autodesk.Revit.DB.HostObject":
					_tpElemento = TipoElemento.TEHO;
					break;
				case "Autodesk.Revit.DB.CeilingAndFloor":
					_tpElemento = TipoElemento.TEHOCAF;
					break;
				case "Autodesk.Revit.DB.Ceiling":
					_tpElemento = TipoElemento.TEHOCAFC;
					break;
				case "Autodesk.Revit.DB.Floor":
					_tpElemento = TipoElemento.TEHOCAFF;
					break;
				case "Autodesk.Revit.DB.ContFooting":
					_tpElemento = TipoElemento.TEHOCF;
					break;
				case "Autodesk.Revit.DB.CurtainGridLine":
					_tpElemento = TipoElemento.TEHOCGL;
					break;
				case "Autodesk.Revit.DB.CurtainSystemBase":
					_tpElemento = TipoElemento.TEHOCSB;
					break;
				case "Autodesk.Revit.DB.CurtainSystem":
					_tpElemento = TipoElemento.TEHOCSBCS;
					break;
				case "Autodesk.Revit.DB.Electrical.Wire":
					_tpElemento = TipoElemento.TEHOEW;
					break;
				case "Autodesk.Revit.DB.FaceWall":
					_tpElemento = TipoElemento.TEHOFW;
					break;
				case "Autodesk.Revit.DB.HostedSweep":
					_tpElemento = TipoElemento.TEHOHS;
					break;
				case "Autodesk.Revit.DB.Architecture.Fascia":
					_tpElemento = TipoElemento.TEHOHSF;
					break;
				case "Autodesk.Revit.DB.Architecture.Gutter":
					_tpElemento = TipoElemento.TEHOHSG;
					break;
				case "Autodesk.Revit.DB.SlabEdge":
					_tpElemento = TipoElemento.TEHOHSSE;
					break;
				case "Autodesk.Revit.DB.MEPCurve":
					_tpElemento = TipoElemento.TEHOMEPC;
					break;
				case "Autodesk.Revit.DB.Electrical.CableTrayConduitBase":
					_tpElemento = TipoElemento.TEHOMEPCCTCB;
					break;
				case "Autodesk.Revit.DB.Electrical.CableTray":
					_tpElemento = TipoElemento.TEHOMEPCCTCBCT;
					break;
				case "Autodesk.Revit.DB.Electrical.Conduit":
					_tpElemento = TipoElemento.TEHOMEPCCTCBC;
					break;
				case "Autodesk.Revit.DB.InsulationLiningBase":
					_tpElemento = TipoElemento.TEHOMEPCILB;
					break;
				case "Autodesk.Revit.DB.Mechanical.DuctInsulation":
					_tpElemento = TipoElemento.TEHOMEPCILBDI;
					break;
				case "Autodesk.Revit.DB.Mechanical.DuctLining":
					_tpElemento = TipoElemento.TEHOMEPCILBDL;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeInsulation":
					_tpElemento = TipoElemento.TEHOMEPCILBPI;
					break;
				case "Autodesk.Revit.DB.Mechanical.Duct":
					_tpElemento = TipoElemento.TEHOMEPCD;
					break;
				case "Autodesk.Revit.DB.Mechanical.FlexDuct":
					_tpElemento = TipoElemento.TEHOMEPCFD;
					break;
				case "Autodesk.Revit.DB.Plumbing.FlexPipe":
					_tpElemento = TipoElemento.TEHOMEPCFP;
					break;
				case "Autodesk.Revit.DB.Plumbing.Pipe":
					_tpElemento = TipoElemento.TEHOMEPCP;
					break;
				case "Autodesk.Revit.DB.RoofBase":
					_tpElemento = TipoElemento.TEHORB;
					break;
				case "Autodesk.Revit.DB.ExtrusionRoof":
					_tpElemento = TipoElemento.TEHORBER;
					break;
				case "Autodesk.Revit.DB.FootPrintRoof":
					_tpElemento = TipoElemento.TEHORBFPR;
					break;
				// Walls map to TEHOW, which IsTipoElementoAssociable does not block.
				case "Autodesk.Revit.DB.Wall":
					_tpElemento = TipoElemento.TEHOW;
					break;
				case "Autodesk.Revit.DB.WallSweep":
					_tpElemento = TipoElemento.TEHOWS;
					break;
				case "Autodesk.Revit.DB.WallFoundation":
					_tpElemento = TipoElemento.TEWF;
					break;
				case "Autodesk.Revit.DB.WallFoundationType":
					_tpElemento = TipoElemento.TEWFT;
					break;
				case "Autodesk.Revit.DB.IndependentTag":
					_tpElemento = TipoElemento.TEIT;
					break;
				case "Autodesk.Revit.DB.Structure.FabricReinSpanSymbol":
					_tpElemento = TipoElemento.TEITFRSS;
					break;
				case "Autodesk.Revit.DB.Instance":
					_tpElemento = TipoElemento.TEI;
					break;
				// Family instances map to TEIFI, which is not blocked. Subclasses such as
				// AnnotationSymbol, Mullion and Panel have their own values.
				case "Autodesk.Revit.DB.FamilyInstance":
					_tpElemento = TipoElemento.TEIFI;
					break;
				case "Autodesk.Revit.DB.AnnotationSymbol":
					_tpElemento = TipoElemento.TEIFIAS;
					break;
				case "Autodesk.Revit.DB.Mullion":
					_tpElemento = TipoElemento.TEIFIM;
					break;
				case "Autodesk.Revit.DB.Panel":
					_tpElemento = TipoElemento.TEIFIP;
					break;
				case "Autodesk.Revit.DB.ImportInstance":
					_tpElemento = TipoElemento.TEII;
					break;
				case "Autodesk.Revit.DB.PointCloudInstance":
					_tpElemento = TipoElemento.TEIPCI;
					break;
				case "Autodesk.Revit.DB.ProjectLocation":
					_tpElemento = TipoElemento.TEIPRJL;
					break;
				case "Autodesk.Revit.DB.RevitLinkInstance":
					_tpElemento = TipoElemento.TEIRLI;
					break;
				case "Autodesk.Revit.DB.Level":
					_tpElemento = TipoElemento.TEL;
					break;
				case "Autodesk.Revit.DB.LinePatternElement":
					_tpElemento = TipoElemento.TELPE;
					break;
				case "Autodesk.Revit.DB.Material":
					_tpElemento = TipoElemento.TEM;
					break;
				case "Autodesk.Revit.DB.Mechanical.Zone":
					_tpElemento = TipoElemento.TEZ;
					break;
				case "Autodesk.Revit.DB.MEPSystem":
					_tpElemento = TipoElemento.TEMEPS;
					break;
				case "Autodesk.Revit.DB.Electrical.ElectricalSystem":
					_tpElemento = TipoElemento.TEMEPSES;
					break;
				case "Autodesk.Revit.DB.Mechanical.MechanicalSystem":
					_tpElemento = TipoElemento.TEMEPSMS;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipingSystem":
					_tpElemento = TipoElemento.TEMEPSPS;
					break;
				case "Autodesk.Revit.DB.ModelText":
					_tpElemento = TipoElemento.TEMT;
					break;
				case "Autodesk.Revit.DB.MultiSegmentGrid":
					_tpElemento = TipoElemento.TEMSG;
					break;
				case "Autodesk.Revit.DB.NumberSystem":
					_tpElemento = TipoElemento.TENUMSY;
					break;
				case "Autodesk.Revit.DB.Opening":
					_tpElemento = TipoElemento.TEO;
					break;
				case "Autodesk.Revit.DB.Part":
					_tpElemento = TipoElemento.TEPART;
					break;
				case "Autodesk.Revit.DB.PartMaker":
					_tpElemento = TipoElemento.TEPARTM;
					break;
				case "Autodesk.Revit.DB.Phase":
					_tpElemento = TipoElemento.TEP;
					break;
				case "Autodesk.Revit.DB.PhaseFilter":
					_tpElemento = TipoElemento.TEPF;
					break;
				case "Autodesk.Revit.DB.PrintSetting":
					_tpElemento = TipoElemento.TEPRNTS;
					break;
				case "Autodesk.Revit.DB.ProjectInfo":
					_tpElemento = TipoElemento.TEPRJI;
					break;
				case "Autodesk.Revit.DB.ProjectUnit":
					_tpElemento = TipoElemento.TEPRJU;
					break;
				case "Autodesk.Revit.DB.PropertyLine":
					_tpElemento = TipoElemento.TEPRJL;
					break;
				case "Autodesk.Revit.DB.PropertySetElement":
					_tpElemento = TipoElemento.TEPOSE;
					break;
				case "Autodesk.Revit.DB.PropertySetLibrary":
					_tpElemento = TipoElemento.TEPOSL;
					break;
				case "Autodesk.Revit.DB.ReferencePlane":
					_tpElemento = TipoElemento.TEREFPL;
					break;
				case "Autodesk.Revit.DB.ReferencePoint":
					_tpElemento = TipoElemento.TEREFPO;
					break;
				case "Autodesk.Revit.DB.ScheduleSheetInstance":
					_tpElemento = TipoElemento.TESHSI;
					break;
				case "Autodesk.Revit.DB.Segment":
					_tpElemento = TipoElemento.TESEGM;
					break;
				case "Autodesk.Revit.DB.Plumbing.PipeSegment":
					_tpElemento = TipoElemento.TESEGMPS;
					break;
				case "Autodesk.Revit.DB.SketchBase":
					_tpElemento = TipoElemento.TESKTB;
					break;
				case "Autodesk.Revit.DB.Path3d":
					_tpElemento = TipoElemento.TESKTBP3D;
					break;
				case "Autodesk.Revit.DB.Sketch":
					_tpElemento = TipoElemento.TESKTBS;
					break;
				case "Autodesk.Revit.DB.SketchPlane":
					_tpElemento = TipoElemento.TESKTP;
					break;
				case "Autodesk.Revit.DB.SpatialElement":
					_tpElemento = TipoElemento.TESPATE;
					break;
				case "Autodesk.Revit.DB.Architecture.Room":
					_tpElemento = TipoElemento.TESPATER;
					break;
				case "Autodesk.Revit.DB.Area":
					_tpElemento = TipoElemento.TESPATEA;
					break;
				case "Autodesk.Revit.DB.Mechanical.Space":
					_tpElemento = TipoElemento.TESPATEMS;
					break;
				case "Autodesk.Revit.DB.SpatialElementCalculationPoint":
					_tpElemento = TipoElemento.TESPATECP;
					break;
				case "Autodesk.Revit.DB.SpatialElementTag":
					_tpElemento = TipoElemento.TESETG;
					break;
				case "Autodesk.Revit.DB.Architecture.RoomTag":
					_tpElemento = TipoElemento.TESETGRT;
					break;
				case "Autodesk.Revit.DB.AreaTag":
					_tpElemento = TipoElemento.TESETGAT;
					break;
				case "Autodesk.Revit.DB.Mechanical.SpaceTag":
					_tpElemento = TipoElemento.TESETGMST;
					break;
				case "Autodesk.Revit.DB.Structure.AnalyticalLink":
					_tpElemento = TipoElemento.TESAL;
					break;
				case "Autodesk.Revit.DB.Structure.AnalyticalModel":
					_tpElemento = TipoElemento.TESAM;
					break;
				case "Autodesk.Revit.DB.Structure.AnalyticalModelSurface":
					_tpElemento = TipoElemento.TESAMAMS;
					break;
				case "Autodesk.Revit.DB.Structure.AreaReinforcement":
					_tpElemento = TipoElemento.TESAR;
					break;
				case "Autodesk.Revit.DB.Structure.FabricArea":
					_tpElemento = TipoElemento.TESFA;
					break;
				case "Autodesk.Revit.DB.Structure.FabricSheet":
					_tpElemento = TipoElemento.TESFS;
					break;
				case "Autodesk.Revit.DB.Structure.Hub":
					_tpElemento = TipoElemento.TESH;
					break;
				case "Autodesk.Revit.DB.Structure.LoadBase":
					_tpElemento = TipoElemento.TESL;
					break;
				case "Autodesk.Revit.DB.Structure.AreaLoad":
					_tpElemento = TipoElemento.TESLAL;
					break;
				case "Autodesk.Revit.DB.Structure.LineLoad":
					_tpElemento = TipoElemento.TESLLL;
					break;
				case "Autodesk.Revit.DB.Structure.PointLoad":
					_tpElemento = TipoElemento.TESLPL;
					break;
				case "Autodesk.Revit.DB.Structure.LoadCase":
					_tpElemento = TipoElemento.TESLCA;
					break;
				case "Autodesk.Revit.DB.Structure.LoadCombination":
					_tpElemento = TipoElemento.TESLCO;
					break;
				case "Autodesk.Revit.DB.Structure.LoadNature":
					_tpElemento = TipoElemento.TESLN;
					break;
				case "Autodesk.Revit.DB.Structure.LoadUsage":
					_tpElemento = TipoElemento.TESLU;
					break;
				case "Autodesk.Revit.DB.Structure.PathReinforcement":
					_tpElemento = TipoElemento.TESPR;
					break;
				case "Autodesk.Revit.DB.Structure.Rebar":
					_tpElemento = TipoElemento.TESR;
					break;
				case "Autodesk.Revit.DB.Structure.RebarInSystem":
					_tpElemento = TipoElemento.TESRIS;
					break;
				case "Autodesk.Revit.DB.Structure.Truss":
					_tpElemento = TipoElemento.TESTRU;
					break;
				case "Autodesk.Revit.DB.SunAndShadowSettings":
					_tpElemento = TipoElemento.TESASS;
					break;
				case "Autodesk.Revit.DB.TextElement":
					_tpElemento = TipoElemento.TETE;
					break;
				case "Autodesk.Revit.DB.TextNote":
					_tpElemento = TipoElemento.TETETN;
					break;
				case "Autodesk.Revit.DB.TopographySurface":
					_tpElemento = TipoElemento.TETS;
					break;
				case "Autodesk.Revit.DB.View":
					_tpElemento = TipoElemento.TEV;
					break;
				case "Autodesk.Revit.DB.TableView":
					_tpElemento = TipoElemento.TEVTV;
					break;
				case "Autodesk.Revit.DB.Electrical.PanelScheduleView":
					_tpElemento = TipoElemento.TEVTVPSV;
					break;
				case "Autodesk.Revit.DB.View3D":
					_tpElemento = TipoElemento.TEVV3D;
					break;
				case "Autodesk.Revit.DB.ViewDrafting":
					_tpElemento = TipoElemento.TEVVD;
					break;
				case "Autodesk.Revit.DB.ImageView":
					_tpElemento = TipoElemento.TEVVDIW;
					break;
				case "Autodesk.Revit.DB.ViewPlan":
					_tpElemento = TipoElemento.TEVVP;
					break;
				case "Autodesk.Revit.DB.ViewSchedule":
					_tpElemento = TipoElemento.TEVVSK;
					break;
				case "Autodesk.Revit.DB.ViewSection":
					_tpElemento = TipoElemento.TEVVSE;
					break;
				case "Autodesk.Revit.DB.ViewSheet":
					_tpElemento = TipoElemento.TEVVSH;
					break;
				case "Autodesk.Revit.DB.Viewport":
					_tpElemento = TipoElemento.TEVWP;
					break;
				case "Autodesk.Revit.DB.ViewSheetSet":
					_tpElemento = TipoElemento.TEVSS;
					break;
				case "Autodesk.Revit.DB.WorksharingDisplaySettings":
					_tpElemento = TipoElemento.TEWDS;
					break;
			}
			// TEUnknow remains when no case matched.
			return _tpElemento;
		}
		/// <summary>
		/// Returns the FamilySymbol of the instance's family whose Name equals the instance's own
		/// Name. If none matches, it returns the instance's current Symbol. It relies on
		/// ActiveDocument to resolve the family's symbol ids.
		/// </summary>
		public static FamilySymbol GetRootFamily(ref FamilyInstance FInst)
		{
			FamilySymbol _rootSymbol = null;
			try
			{
				string strInstName = FInst.Name;
				if (FInst.Symbol != null && !string.IsNullOrEmpty(strInstName))
				{
					// Set before the search, so the instance's own Symbol is the result when no
					// name matches or when the lookup below throws.
					_rootSymbol = FInst.Symbol;
					if (_rootSymbol.Family != null)
					{
						foreach (ElementId symbolId in _rootSymbol.Family.GetFamilySymbolIds())
						{
							Element _symbolElem = ActiveDocument.GetElement(symbolId);
							// The first symbol with an equal name wins and ends the search.
							if (_symbolElem != null && _symbolElem.Name == strInstName)
							{
								_rootSymbol = (FamilySymbol)_symbolElem;
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// Exceptions are swallowed. A null FInst yields null, while a failure after the Symbol
			// was read, such as a null ActiveDocument, yields that Symbol.
			return _rootSymbol;
		}
		/// <summary>
		/// Appends one RevitPropInfo2 per material for the element's area and volume, and one per
		/// paint material for painted area. They are named "&lt;material&gt;.Area",
		/// "&lt;material&gt;.Volume" and "&lt;material&gt;.AreaDipinta", which are the names
		/// ProcessArtsFormule looks for when quoted. Zero values and unnamed materials are skipped.
		/// </summary>
		public static void GetMaterialsAreaVolumeAttribData(Element Elem, ref List<RevitPropInfo2> ParamElemArray)
		{
			// Units come from ActiveDocument, so values follow that project's display units.
			// Materials, though, are resolved through Elem.Document. A null ActiveDocument throws
			// here, because nothing catches it.
			Units _docUnits = ActiveDocument.GetUnits();
			ForgeTypeId _areaUnit = _docUnits.GetFormatOptions(SpecTypeId.Area).GetUnitTypeId();
			ForgeTypeId _volumeUnit = _docUnits.GetFormatOptions(SpecTypeId.Volume).GetUnitTypeId();
			// false asks for non-paint materials; paint materials are handled in the second loop.
			foreach (ElementId matId in Elem.GetMaterialIds(false))
			{
				Element _material = Elem.Document.GetElement(matId);
				if (_material != null && !string.IsNullOrEmpty(_material.Name))
				{
					double _dArea = Elem.GetMaterialArea(matId, false);
					double _dVolume = Elem.GetMaterialVolume(matId);
					// Only nonzero values are added, so the list may hold an Area entry without a
					// Volume entry. For a project in square metres, 10.7639 internal square feet
					// becomes 1 and is added as "<material>.Area" = 1.
					if (_dArea != 0)
					{
						_dArea = ConvertFromInternalUnits(_dArea, _areaUnit);
						ParamElemArray.Add(new RevitPropInfo2(_material.Name + ".Area", _dArea));
					}
					if (_dVolume != 0)
					{
						_dVolume = ConvertFromInternalUnits(_dVolume, _volumeUnit);
						ParamElemArray.Add(new RevitPropInfo2(_material.Name + ".Volume", _dVolume));
					}
				}
			}
			// Paint materials contribute area only, taken with the painted flag set, so a material
			// both used and painted can appear under both ".Area" and ".AreaDipinta".
			foreach (ElementId paintId in Elem.GetMaterialIds(true))
			{
				Element _paintMaterial = Elem.Document.GetElement(paintId);
				if (_paintMaterial != null && !string.IsNullOrEmpty(_paintMaterial.Name))
				{
					double _dPaintArea = Elem.GetMaterialArea(paintId, true);
					if (_dPaintArea != 0)
					{
						_dPaintArea = ConvertFromInternalUnits(_dPaintArea, _areaUnit);
						ParamElemArray.Add(new RevitPropInfo2(_paintMaterial.Name + ".AreaDipinta", _dPaintArea));
					}
				}
			}
		}
		/// <summary>
		/// Appends one entry per compound-structure layer returned by
		/// CSMosDocCompoundStructureLayerInfos.GetLayerInfos for the element. It does nothing when
		/// the element, the list or the element's document is null.
		/// </summary>
		public static void GetCompoundStructureLayerAttribData(Element elem, ref List<RevitPropInfo2> ParamArray)
		{
			if (elem == null || ParamArray == null)
			{
				return;
			}
			Document _doc = elem.Document;
			if (_doc == null)
			{
				return;
			}
			foreach (CSMosDocCompoundStructureLayerInfos.CSMosCompoundStructureLayerInfo layerInfo in CSMosDocCompoundStructureLayerInfos.GetLayerInfos(elem, _doc))
			{
				// Names take the form layer(material).Spessore, for example
				// "Core(Brick).Spessore". Thickness is added as GetLayerInfos returns it, with no
				// ConvertFromInternalUnits step here.
				string strLayerPName = layerInfo.Name + "(" + layerInfo.MaterialName + ").Spessore";
				ParamArray.Add(new RevitPropInfo2(strLayerPName, layerInfo.Thickness));
			}
		}
		/// <summary>
		/// Writes the cached total amount into the element's cost parameter. With no cache it
		/// writes 0, which resets the stored cost. The write happens only if the parameter exists,
		/// is writable and holds a different value, and it needs an open transaction.
		/// </summary>
		public static void SetParamMosaicoCosto(Element elem, CSCache.CSElemCache ECache = null)
		{
			string sKey = GetParametroMosaicoName(ParametriMosaicoBit.Costo);
			Parameter _pCosto;
			if (GetElemParameter(elem, sKey, out _pCosto))
			{
				double _dCosto = 0;
				// _dImportoTotale is read directly from the cache object; without one the cost
				// stays 0.
				if (ECache != null)
				{
					_dCosto = ECache._dImportoTotale;
				}
				// Exact double comparison: any difference, however small, causes a write.
				bool _bNeedChange = !(_pCosto.AsDouble() == _dCosto);
				if (_pCosto.IsReadOnly == false)
				{
					if (_bNeedChange)
					{
						_pCosto.Set(_dCosto);
					}
				}
			}
		}
		/// <summary>
		/// Result codes of the server's Genera calls; a failed call leaves 0 (eIsOffline).
		/// </summary>
		public enum EReturn
		{
			eIsOffline = 0,
			eGeneraOk = 1,
			eGeneraMosaico = 2,
			eIsNotConnected = 3,
			eConfigMosaico = 4
		}
		/// <summary>
		/// Members take implicit values from 0 in declaration order, so TEUnknow is the default of
		/// the type and inserting a member renumbers every member after it. GetTipoElemento
		/// produces these values, and IsTipoElementoAssociable screens them.
		/// </summary>
		public enum TipoElemento
		{
			TEUnknow,
			TEElement,
			TEAADL,
			TEAADS,
			TEAMEAM,
			TEAMD,
			TEAMSD,
			TEAMZ,
			TEASFM,
			TECR,
			TECRHR,
			TECRTR,
			TERL,
			TEST,
			TESTL,
			TESTP,
			TESTR,
			TEAS,
			TEAI,
			TEBA,
			TELINA,
			TERADA,
			TEBP,
			TEBS,
			TEBC,
			TECE,
			TECEGF,
			TECEGFB,
			TECEGFE,
			TECEGFF,
			TECEGFR,
			TECEGFS,
			TECEGFSB,
			TECEGC,
			TECONE,
			TECONEEC,
			TECONEDC,
			TECONEPC,
			TEDC,
			TECURE,
			TECURECBP,
			TECUREDC,
			TECUREDCDA,
			TECUREDCDE,
			TECUREDCDL,
			TECUREDCDNS,
			TECUREMC,
			TECUREMCMA,
			TECUREMCME,
			TECUREMCMHS,
			TECUREMCML,
			TECUREMCMNS,
			TECUREARC,
			TECURESC,
			TEDESO,
			TED,
			TEDSD,
			TEDPATH,
			TEDIVS,
			TEECTCRB,
			TEECTCRBCTR,
			TEECTCRBCR,
			TEEEDFD,
			TEEELC,
			TEEPSSI,
			TEEPST,
			TEET,
			TEETACCT,
			TEETACRT,
			TEETACRTHRT,
			TEETACRTTRT,
			TEETACMT,
			TEETART,
			TEETASLT,
			TEETASPT,
			TEETASRT,
			TETEAST,
			TEATY,
			TEETBST,
			TEETDBCLT,
			TEETDT,
			TEETDTSDT,
			TEETDST,
			TEETIT,
			TEETTRT,
			TEETVT,
			TEETWMT,
			TEETWT,
			TEETGT,
			TEETHOA,
			TEETHOABPT,
			TEETHOACT,
			TEETHOACFT,
			TEETHOACST,
			TEETHOAFT,
			TEETHOAHST,
			TEETHOAHSTFT,
			TEETHOAHSTGT,
			TEETHOAHSTSET,
			TEETMEPCT,
			TEETMEPCTCTT,
			TEETMEPCTCT,
			TEETMEPCTDT,
			TEETMEPCTFDT,
			TEETMEPCTFPT,
			TEETMEPCTPT,
			TEETHOART,
			TEETHOAWT,
			TEETIO,
			TEETIOFS,
			TEETIOFSAST,
			TEETIOFSRTT,
			TEETIOFSATT,
			TEETIOFSSTT,
			TEETIOFSMT,
			TEETIOFSPT,
			TEETIOFSTT,
			TEETLATAS,
			TEETLATASFRT,
			TEETLATASGT,
			TEETLATASLT,
			TEETLATASTET,
			TEETLATASTETTNT,
			TEETMDIT,
			TEETMDLT,
			TEETMEPBC,
			TEETMEPCTST,
			TEETMEPCTSTMST,
			TEETMEPCTSTPST,
			TEETMTT,
			TEETFT,
			TEETPCT,
			TEETPIT,
			TEETPMT,
			TEETPST,
			TEETPC,
			TEETRL,
			TEETSL,
			TEETSALT,
			TEETSART,
			TEETSFAT,
			TEETSFST,
			TEETSFWT,
			TEETLTB,
			TEETLTBALT,
			TEETLTBLLT,
			TEETLTBPLT,
			TEETPRT,
			TEETRBT,
			TEETRCT,
			TEETRHT,
			TEETRS,
			TEETSCT,
			TEETTP,
			TEETVFT,
			TEEMK,
			TEEDGNS,
			TEEXDWGS,
			TEEXSDS,
			TEFS,
			TEFB,
			TEFBF,
			TEFR,
			TEFPE,
			TEFE,
			TEFEPFE,
			TEFESFE,
			TEGS,
			TEG,
			TEGRP,
			TEHO,
			TEHOCAF,
			TEHOCAFC,
			TEHOCAFF,
			TEHOCF,
			TEHOCGL,
			TEHOCSB,
			TEHOCSBCS,
			TEHOEW,
			TEHOFW,
			TEHOHS,
			TEHOHSF,
			TEHOHSG,
			TEHOHSSE,
			TEHOMEPC,
			TEHOMEPCCTCB,
			TEHOMEPCCTCBCT,
			TEHOMEPCCTCBC,
			TEHOMEPCILB,
			TEHOMEPCILBDI,
			TEHOMEPCILBDL,
			TEHOMEPCILBPI,
			TEHOMEPCD,
			TEHOMEPCFD,
			TEHOMEPCFP,
			TEHOMEPCP,
			TEHORB,
			TEHORBER,
			TEHORBFPR,
			TEHOW,
			TEHOWS,
			TEIT,
			TEITFRSS,
			TEI,
			TEIFI,
			TEIFIAS,
			TEIFIM,
			TEIFIP,
			TEII,
			TEIPCI,
			TEIPRJL,
			TEIRLI,
			TEL,
			TELPE,
			TEM,
			TEZ,
			TEMEPS,
			TEMEPSES,
			TEMEPSMS,
			TEMEPSPS,
			TEMT,
			TEMSG,
			TENUMSY,
			TEO,
			TEPART,
			TEPARTM,
			TEP,
			TEPF,
			TEPRNTS,
			TEPRJI,
			TEPRJU,
			TEPRJL,
			TEPOSE,
			TEPOSL,
			TEREFPL,
			TEREFPO,
			TESHSI,
			TESEGM,
			TESEGMPS,
			TESKTB,
			TESKTBP3D,
			TESKTBS,
			TESKTP,
			TESPATE,
			TESPATER,
			TESPATEA,
			TESPATEMS,
			TESPATECP,
			TESETG,
			TESETGRT,
			TESETGAT,
			TESETGMST,
			TESAL,
			TESAM,
			TESAMAMS,
			TESAR,
			TESFA,
			TESFS,
			TESH,
			TESL,
			TESLAL,
			TESLLL,
			TESLPL,
			TESLCA,
			TESLCO,
			TESLN,
			TESLU,
			TESPR,
			TESR,
			TESRIS,
			TESTRU,
			TESASS,
			TETE,
			TETETN,
			TETS,
			TEV,
			TEVTV,
			TEVTVPSV,
			TEVV3D,
			TEVVD,
			TEVVDIW,
			TEVVP,
			TEVVSK,
			TEVVSE,
			TEVVSH,
			TEVWP,
			TEVSS,
			TEWDS,
			TEWF,
			TEWFT,
			TEHOF,
		}
	}
}
