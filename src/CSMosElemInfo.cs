/*
 * Holds four lists of linked data for one element, plus one inherit flag per list, and converts
 * them to and from one compact string. The lists are article entries with formulas and three
 * GUID-keyed lists. Serializing writes each list as a section "[version!letter!flag!" followed by
 * its items, each item introduced by '§' with fields joined by '|'. A section is written only when
 * its list has items or its flag is off. LoadFromString reverses this:
 * SplitSectionsIgnoringFormulaComments cuts the text at '[' markers while keeping closed bracketed
 * blocks, each section is split on '!', and the payload goes to the matching Load…FromString
 * method, which appends the items it accepts to the shared list fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ReviLink2k25n
{
    public class CSMosElemInfo
    {
        public CSMosElemInfo()
        {
        }

        /// <summary>
        /// One-letter tags written after the version in a section header; LoadFromString compares
        /// them exactly to decide which list a section fills.
        /// </summary>
        private const string sPreamboleArt = "A";// Articoli
        private const string sPreamboleSic = "S";// Sicurezza
        private const string sPreamboleCap = "C";// Capitolato
        private const string sPreamboleMan = "M";// Manutenzione

        /// <summary>
        /// Static initializers run in textual order, so nVersionLast is assigned after nVersion1
        /// and holds 1; every header is written with nVersionLast, and LoadFromString skips any
        /// section whose version number is greater than it.
        /// </summary>
        private static int nVersion1 = 1;
        private static int nVersionLast = nVersion1;

        /// <summary>
        /// One article entry: a database kind (the loader accepts 0 to 2), an article id (the
        /// loader requires it above 0), a typology id and six text fields, the last of which is a
        /// quantity format.
        /// </summary>
        public class CSMosArtInfo
        {// Info minime per un Articolo
            public byte nTipoDb;
            public int nIdArticolo;
            public int nIdTipologia;
            /// <summary>
            /// Null and empty formulas are interchangeable: ToString writes both as a single space
            /// and the loader turns a lone space back into an empty string.
            /// </summary>
            public string strFrmPU;
            public string strFrmLun;
            public string strFrmLar;
            public string strFrmAlt;
            public string strFrmQta;
            public string strFmtQta;

            public CSMosArtInfo(byte nTDb, int nIdA, int nIdTip,
                                string strPU, string strLun, string strLar, string strAlt, string strQta, string strFQta)
            {
                nTipoDb = nTDb;
                nIdArticolo = nIdA;
                nIdTipologia = nIdTip;
                strFrmPU = strPU;
                strFrmLun = strLun;
                strFrmLar = strLar;
                strFrmAlt = strAlt;
                strFrmQta = strQta;
                strFmtQta = strFQta;
            }

            /// <summary>
            /// Writes '§' and nine '|'-separated fields in constructor order, with an empty or null
            /// text field written as one space so no field is empty; e.g. (1, 42, 7, quantity
            /// "3*2", rest empty) gives "§1|42|7| | | | |3*2| ", which LoadArtsFromString reads
            /// back as nine fields.
            /// </summary>
            public override string ToString()
            {
                return string.Format("§{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}",
                        nTipoDb, nIdArticolo, nIdTipologia,
                        string.IsNullOrEmpty(strFrmPU) ? " " : strFrmPU,
                        string.IsNullOrEmpty(strFrmLun) ? " " : strFrmLun,
                        string.IsNullOrEmpty(strFrmLar) ? " " : strFrmLar,
                        string.IsNullOrEmpty(strFrmAlt) ? " " : strFrmAlt,
                        string.IsNullOrEmpty(strFrmQta) ? " " : strFrmQta,
                        string.IsNullOrEmpty(strFmtQta) ? " " : strFmtQta);
            }

        }

        /// <summary>
        /// A GUID-only entry with its database kind; CSMosCapInfo and CSMosManInfo have the same
        /// shape and the same two-field text form.
        /// </summary>
        public class CSMosSicInfo
        {
            public byte nTipoDb;
            public string strGuidSic;

            public CSMosSicInfo(byte nTDb, string strGuid)
            {
                nTipoDb = nTDb;
                strGuidSic = strGuid;
            }

            /// <summary>
            /// Unlike the article form, an empty GUID is written as nothing, giving "§0|";
            /// splitting that on '|' still yields two fields, so the loader accepts it with an
            /// empty GUID.
            /// </summary>
            public override string ToString()
            {
                return string.Format("§{0}|{1}",
                        nTipoDb, string.IsNullOrEmpty(strGuidSic) ? "" : strGuidSic);
            }

        }

        public class CSMosCapInfo
        {
            public byte nTipoDb;
            public string strGuidCap;

            public CSMosCapInfo(byte nTDb, string strGuid)
            {
                nTipoDb = nTDb;
                strGuidCap = strGuid;
            }

            public override string ToString()
            {
                return string.Format("§{0}|{1}",
                        nTipoDb, string.IsNullOrEmpty(strGuidCap) ? "" : strGuidCap);
            }

        }

        public class CSMosManInfo
        {
            public byte nTipoDb;
            public string strGuidMan;

            public CSMosManInfo(byte nTDb, string strGuid)
            {
                nTipoDb = nTDb;
                strGuidMan = strGuid;
            }

            public override string ToString()
            {
                return string.Format("§{0}|{1}",
                        nTipoDb, string.IsNullOrEmpty(strGuidMan) ? "" : strGuidMan);
            }

        }

        /// <summary>
        /// The lists are public fields so LoadFromString can hand them to the loaders by ref;
        /// loading appends to them and clears them only when asked.
        /// </summary>
        public List<CSMosArtInfo> _ArtList = new List<CSMosArtInfo>();

        public List<CSMosCapInfo> _CapList = new List<CSMosCapInfo>();

        public List<CSMosSicInfo> _SicList = new List<CSMosSicInfo>();

        public List<CSMosManInfo> _ManList = new List<CSMosManInfo>();

        /// <summary>
        /// Each flag starts true; when it is false its section is written even with no items, as a
        /// header like "[1!A!0!" with an empty payload, so the false value survives a round trip.
        /// </summary>
        public bool _bEreditaArt = true;
        public bool _bEreditaCap = true;
        public bool _bEreditaSic = true;
        public bool _bEreditaMan = true;

        /// <summary>
        /// These look only at item counts and ignore the inherit flags.
        /// </summary>
        public bool HasArticoli  => _ArtList.Count > 0;
        public bool HasCapitolati => _CapList.Count > 0;
        public bool HasSicurezza => _SicList.Count > 0;
        public bool HasManutenzione => _ManList.Count > 0;


        /// <summary>
        /// Returns an empty string when the list is empty and the flag is true; otherwise the
        /// header with flag 1 or 0, followed by every item's text in list order.
        /// </summary>
        public string ArtsToString()
        {
            var sb = new StringBuilder();
            if(_ArtList.Count > 0 || !_bEreditaArt)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleArt, _bEreditaArt ? 1 : 0);
                foreach (var item in _ArtList)
                {
                    sb.Append(item.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as ArtsToString, using the C tag and the capitolato list.
        /// </summary>
        public string CapsToString()
        {
            var sb = new StringBuilder();
            if(_CapList.Count > 0 || !_bEreditaCap)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleCap, _bEreditaCap ? 1 : 0);
                foreach (var item in _CapList)
                {
                    sb.Append(item.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as ArtsToString, using the S tag.
        /// </summary>
        public string SicsToString()
        {
            var sb = new StringBuilder();
            if(_SicList.Count > 0 || !_bEreditaSic)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleSic, _bEreditaSic ? 1 : 0);
                foreach (var item in _SicList)
                {
                    sb.Append(item.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as ArtsToString, using the M tag.
        /// </summary>
        public string MansToString()
        {
            var sb = new StringBuilder();
            if(_ManList.Count > 0 || !_bEreditaMan)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleMan, _bEreditaMan ? 1 : 0);
                foreach (var item in _ManList)
                {
                    sb.Append(item.ToString());
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Produces the same text as ArtsToString, CapsToString, SicsToString and MansToString
        /// joined in that order; the loader does not rely on this order because each header carries
        /// its own tag.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (_ArtList.Count > 0 || !_bEreditaArt)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleArt, _bEreditaArt ? 1 : 0);
                foreach (var item in _ArtList)
                {
                    sb.Append(item.ToString());
                }
            }
            if (_CapList.Count > 0 || !_bEreditaCap)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleCap, _bEreditaCap ? 1 : 0);
                foreach (var item in _CapList)
                {
                    sb.Append(item.ToString());
                }
            }
            if (_SicList.Count > 0 || !_bEreditaSic)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleSic, _bEreditaSic ? 1 : 0);
                foreach (var item in _SicList)
                {
                    sb.Append(item.ToString());
                }
            }
            if (_ManList.Count > 0 || !_bEreditaMan)
            {
                sb.AppendFormat("[{0}!{1}!{2}!", nVersionLast, sPreamboleMan, _bEreditaMan ? 1 : 0);
                foreach (var item in _ManList)
                {
                    sb.Append(item.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses a '§'-separated payload into articles and appends them to ArtList, returning true
        /// when at least one entry was added; a null or false bClearBefore keeps the entries
        /// already in the list.
        /// </summary>
        public bool LoadArtsFromString(ref List<CSMosArtInfo> ArtList, int nVers, string strParte, bool? bClearBefore)
        {
            if (bClearBefore.HasValue && bClearBefore == true)
            {
                ArtList.Clear();
            }
            bool bRet = false;
            if (!string.IsNullOrEmpty(strParte))
            {
                // A payload written by ToString starts with '§', so the first piece is empty and
                // is skipped like any other empty piece.
                string[] sArrPar = strParte.Split('§');
                foreach (var strArt in sArrPar)
                {
                    if (string.IsNullOrEmpty(strArt))
                        continue;

                    int nIndex = 0;
                    byte nTDb = 0;
                    int nIdA = 0;
                    int nIdTip = 0;
                    string strPU = "";
                    string strLun = "";
                    string strLar = "";
                    string strAlt = "";
                    string strQta = "";
                    string strFQta = "";
                    bool bErrorPAR = false;
                    // nIndex advances together with i, so after the loop it equals the field
                    // count; an entry is kept only with exactly nine fields, so a missing or extra
                    // '|' drops it.
                    var strPars = strArt.Split('|');
                    for (int i = 0; i < strPars.Length; i++, nIndex++)
                    {
                        switch (nIndex)
                        {
                            // A database kind above 2 after the byte cast marks the entry invalid;
                            // the remaining fields are still read but the entry is not added.
                            case 0: nTDb = (byte)CSGlobals.ParseStringToInt(strPars[i]);
                                    if (nTDb > 2)
                                        bErrorPAR = true;
                                    break;
                            // An article id of zero or less also rejects the entry.
                            case 1: nIdA = CSGlobals.ParseStringToInt(strPars[i]);
                                    if (!bErrorPAR && nIdA <= 0)
                                        bErrorPAR = true;
                                    break;
                            case 2: nIdTip = CSGlobals.ParseStringToInt(strPars[i]); break;
                            // A lone space is the placeholder ToString writes for an empty text
                            // field, so the field stays an empty string.
                            case 3: if (strPars[i] != " ")
                                        strPU = strPars[i];
                                    break;
                            case 4: if (strPars[i] != " ")
                                        strLun = strPars[i];
                                    break;
                            case 5: if (strPars[i] != " ")
                                        strLar = strPars[i];
                                    break;
                            case 6: if (strPars[i] != " ")
                                        strAlt = strPars[i];
                                    break;
                            // The quantity formula is kept only when the unit price and the three
                            // dimension formulas are all empty; this works because fields 3 to 6
                            // are read before field 7. For example, with a length formula present,
                            // a quantity of "2" is dropped and strQta stays empty.
                            case 7: if (strPars[i] != " " && 
                                        string.IsNullOrEmpty(strPU) && string.IsNullOrEmpty(strLun) &&
                                        string.IsNullOrEmpty(strLar) && string.IsNullOrEmpty(strAlt))
                                        strQta = strPars[i];
                                    break;
                            case 8: if (strPars[i] != " ")
                                        strFQta = strPars[i];
                                    break;
                        }
                    }
                    // Entries that fail either check or have the wrong field count are skipped
                    // without error, and the later entries in the same payload are still read.
                    if (!bErrorPAR && nIndex == 9)
                    {
                        ArtList.Add(new CSMosArtInfo(nTDb, nIdA, nIdTip, strPU, strLun, strLar, strAlt, strQta, strFQta));
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Reads a payload for the C list: each '§' piece must have exactly two '|' fields and a
        /// database kind of at most 2, while the GUID text is taken as given. Valid entries are
        /// appended, and the result is true when at least one was added.
        /// </summary>
        public bool LoadCapFromString(ref List<CSMosCapInfo> CapList, int nVers, string strParte, bool? bClearBefore)
        {
            if (bClearBefore.HasValue && bClearBefore == true)
            {
                CapList.Clear();
            }
            bool bRet = false;
            if (!string.IsNullOrEmpty(strParte))
            {
                string[] sArrPar = strParte.Split('§');
                foreach (var strElem in sArrPar)
                {
                    if (string.IsNullOrEmpty(strElem))
                        continue;

                    int nIndex = 0;
                    byte nTDb = 0;
                    string strGuid = "";
                    bool bErrorPAR = false;
                    var strPars = strElem.Split('|');
                    for (int i = 0; i < strPars.Length; i++, nIndex++)
                    {
                        switch (nIndex)
                        {
                            case 0:
                                nTDb = (byte)CSGlobals.ParseStringToInt(strPars[i]);
                                if (nTDb > 2)
                                    bErrorPAR = true;
                                break;
                            case 1:
                                strGuid = strPars[i];
                                break;
                        }
                    }
                    // nIndex equals the number of fields, so a piece such as "0|abc|x" with three
                    // fields is rejected.
                    if (!bErrorPAR && nIndex == 2)
                    {
                        CapList.Add(new CSMosCapInfo(nTDb, strGuid));
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Same parsing as LoadCapFromString, filling the S list.
        /// </summary>
        public bool LoadSicFromString(ref List<CSMosSicInfo> SicList, int nVers, string strParte, bool? bClearBefore)
        {
            if (bClearBefore.HasValue && bClearBefore == true)
            {
                SicList.Clear();
            }
            bool bRet = false;
            if (!string.IsNullOrEmpty(strParte))
            {
                string[] sArrPar = strParte.Split('§');
                foreach (var strElem in sArrPar)
                {
                    if (string.IsNullOrEmpty(strElem))
                        continue;

                    int nIndex = 0;
                    byte nTDb = 0;
                    string strGuid = "";
                    bool bErrorPAR = false;
                    var strPars = strElem.Split('|');
                    for (int i = 0; i < strPars.Length; i++, nIndex++)
                    {
                        switch (nIndex)
                        {
                            case 0:
                                nTDb = (byte)CSGlobals.ParseStringToInt(strPars[i]);
                                if (nTDb > 2)
                                    bErrorPAR = true;
                                break;
                            case 1:
                                strGuid = strPars[i];
                                break;
                        }
                    }
                    if (!bErrorPAR && nIndex == 2)
                    {
                        SicList.Add(new CSMosSicInfo(nTDb, strGuid));
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Same parsing as LoadCapFromString, filling the M list.
        /// </summary>
        public bool LoadManFromString(ref List<CSMosManInfo> ManList, int nVers, string strParte, bool? bClearBefore)
        {
            if (bClearBefore.HasValue && bClearBefore == true)
            {
                ManList.Clear();
            }
            bool bRet = false;
            if (!string.IsNullOrEmpty(strParte))
            {
                string[] sArrPar = strParte.Split('§');
                foreach (var strElem in sArrPar)
                {
                    if (string.IsNullOrEmpty(strElem))
                        continue;

                    int nIndex = 0;
                    byte nTDb = 0;
                    string strGuid = "";
                    bool bErrorPAR = false;
                    var strPars = strElem.Split('|');
                    for (int i = 0; i < strPars.Length; i++, nIndex++)
                    {
                        switch (nIndex)
                        {
                            case 0:
                                nTDb = (byte)CSGlobals.ParseStringToInt(strPars[i]);
                                if (nTDb > 2)
                                    bErrorPAR = true;
                                break;
                            case 1:
                                strGuid = strPars[i];
                                break;
                        }
                    }
                    if (!bErrorPAR && nIndex == 2)
                    {
                        ManList.Add(new CSMosManInfo(nTDb, strGuid));
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Rebuilds the element from text made by ToString; with bClear true it first empties all
        /// lists and sets every flag back to true, otherwise parsed items are appended to what is
        /// already held. It returns true whenever no exception is thrown, even if no section was
        /// usable. After an exception it returns false and keeps whatever was loaded up to that
        /// point.
        /// </summary>
        public bool LoadFromString(string strData, bool? bClear)
        {
            bool bRet = false;
            try
            {
                if (bClear.HasValue && bClear == true)
                {
                    _bEreditaArt = _bEreditaCap = _bEreditaSic = _bEreditaMan = true;
                    _ArtList.Clear();
                    _CapList.Clear();
                    _SicList.Clear();
                    _ManList.Clear();
                }

                if (!string.IsNullOrEmpty(strData))
                {
                    // Sections come back without their leading '['.
                    var allSections = SplitSectionsIgnoringFormulaComments(strData);

                    foreach (var sParte in allSections)
                    {
                        if (string.IsNullOrEmpty(sParte))
                            continue;
                        // Singola Parte
                        string[] strPars = sParte.Split('!');
                        // Each section splits on '!' into version, tag, flag and payload; e.g.
                        // "1!A!0!§1|42|..." gives "1", "A", "0" and the payload, and any pieces
                        // after the fourth are ignored.
                        int nIndex = 0;
                        int nVers = 0;
                        // A section starts as invalid and becomes valid only when its version is
                        // at most nVersionLast, so a section with a higher version changes
                        // nothing.
                        bool bErrorPAR = true;
                        // -1 means the tag matched none of the four letters, in which case the
                        // flag and payload are ignored.
                        int nTypePAR = -1;
                        foreach (var strPar in strPars)
                        {
                            switch (nIndex)
                            {
                                case 0:
                                    nVers = CSGlobals.ParseStringToInt(strPar);
                                    if (nVers <= nVersionLast)
                                        bErrorPAR = false;
                                    break;
                                case 1:
                                    if (!bErrorPAR)
                                    {
                                        if (strPar.CompareTo(sPreamboleArt) == 0)
                                            nTypePAR = 0;
                                        else if (strPar.CompareTo(sPreamboleCap) == 0)
                                            nTypePAR = 1;
                                        else if (strPar.CompareTo(sPreamboleSic) == 0)
                                            nTypePAR = 2;
                                        else if (strPar.CompareTo(sPreamboleMan) == 0)
                                            nTypePAR = 3;
                                    }
                                    break;
                                case 2:
                                    if (!bErrorPAR)
                                    {
                                        switch (nTypePAR)
                                        {
                                            // Only the exact text "1" keeps inheritance on; any
                                            // other flag value turns it off.
                                            case 0: _bEreditaArt = strPar.CompareTo("1") == 0; break;
                                            case 1: _bEreditaCap = strPar.CompareTo("1") == 0; break;
                                            case 2: _bEreditaSic = strPar.CompareTo("1") == 0; break;
                                            case 3: _bEreditaMan = strPar.CompareTo("1") == 0; break;
                                        }
                                    }
                                    break;
                                case 3:
                                    if (!bErrorPAR)
                                    {
                                        switch (nTypePAR)
                                        {
                                            // Passing false makes the loaders append, so two
                                            // sections with the same tag add up in one list.
                                            case 0: LoadArtsFromString(ref _ArtList, nVers, strPar, false); break;
                                            case 1: LoadCapFromString(ref _CapList, nVers, strPar, false); break;
                                            case 2: LoadSicFromString(ref _SicList, nVers, strPar, false); break;
                                            case 3: LoadManFromString(ref _ManList, nVers, strPar, false); break;
                                        }
                                    }
                                    break;
                            }
                            nIndex++;
                        }
                    }
                }
                bRet = true;
            }
            catch (Exception)
            {
            }
            return bRet;
        }
        
        /// <summary>
        /// Splits the input string into sections, each starting after a '[' marker.
        /// A '[' inside a section opens a bracketed block that is kept as part of the section
        /// once it is closed by a matching ']'; an unmatched '[' starts the next section.
        /// </summary>
        /// <param name="strData">The input string to split into sections which start with '['</param>
        /// <returns>The list of non-blank sections</returns>
        public static List<string> SplitSectionsIgnoringFormulaComments(string strData)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(strData))
                return result;

            int index = 0;
            while (index < strData.Length)
            {
                // Find start of the next section
                int sectionStart = strData.IndexOf('[', index);
                // Text before the first '[' is never part of any section.
                if (sectionStart == -1)
                    break;

                // pos skips the '[' itself, so the returned section never includes it.
                int pos = sectionStart + 1;
                // depth is 1 while a bracket opened inside the section is still open; a second '['
                // met while one is open ends the section at that point.
                int depth = 0;
                int lastOpenBracket = 0;

                int i = pos;
                while (i < strData.Length)
                {
                    if (strData[i] == '[')
                    {
                        if (depth > 0)
                            break;
                        depth++;
                        lastOpenBracket = i;
                    }
                    else if (strData[i] == ']' && depth > 0)
                    {
                        depth--;
                    }
                    i++;
                }

                // An unclosed bracket inside the section becomes the start of the next section:
                // the section is cut just before it. For example, "[1!A!1!§x[2]y[1!C!0!" keeps
                // "[2]" in the first section, then reaches the end with the last '[' still open,
                // so it returns "1!A!1!§x[2]y" and then "1!C!0!".
                if (depth > 0)
                    i = lastOpenBracket;

                // Extract substring between '[' and the end
                var section = strData.Substring(pos, i - pos);
                // Sections made only of whitespace are dropped.
                if (!string.IsNullOrWhiteSpace(section))
                    result.Add(section);

                // Resuming at i lets IndexOf find again a '[' that ended the previous section and
                // treat it as the next start; when i reached the end of the text the outer loop
                // stops.
                index = i;
            }
            return result;
        }

    }
}
