/*
 * Holds a list of article references and converts it to and from text. In that text each record
 * starts with '§', followed by five '|'-separated fields: version, database type, article id and
 * two text values. ToString on the list writes that form, and LoadArtsFromString reads it back,
 * replacing the list. ChangeArtsFrom rewrites ids in place from a ReviLinkChangedArts mapping.
 */
using System;
using System.Collections;

namespace ReviLink2k25n
{
    public class ReviLinkArticoloInfo
    {
        public byte nVersione;
        public byte nTipoDb;
        public int nIdArticolo;
        public string strFrmQta;
        public string strFmtQta;
        public ReviLinkArticoloInfo( byte nVer, byte nTdb, int nIdArt)
        {
            nVersione = nVer;
            nTipoDb = nTdb;
            nIdArticolo = nIdArt;
        }
        public ReviLinkArticoloInfo(byte nVer, byte nTdb, int nIdArt, string sFrmQta, string sFmtQta)
        {
            nVersione = nVer;
            nTipoDb = nTdb;
            nIdArticolo = nIdArt;
            strFrmQta = sFrmQta;
            strFmtQta = sFmtQta;
        }
        public override string ToString()
        {
            // For version 1, database type 0, id 42 and null text fields this gives "§1|0|42||".
            // Null or empty text becomes an empty field, so the record still has five fields.
            return string.Format("§{0}|{1}|{2}|{3}|{4}", nVersione, nTipoDb, nIdArticolo, string.IsNullOrEmpty(strFrmQta) ? "" : strFrmQta, string.IsNullOrEmpty(strFmtQta) ? "" : strFmtQta);
        }

    };

    public class ReviLinkArticoliList
    {
        private ArrayList _ListArts = new ArrayList();
        public ReviLinkArticoliList()
        {
        }

        public void AddArticoloInfo(byte nVer, byte nTdb, int nIdArt)
        {
            ReviLinkArticoloInfo acInfo = new ReviLinkArticoloInfo(nVer, nTdb, nIdArt);
            _ListArts.Add(acInfo);
        }

        /// <summary>
        /// The list is cleared first, so a null or empty string leaves it empty. Splitting text
        /// that starts with '§' gives an empty first piece, which is skipped.
        /// </summary>
        public void LoadArtsFromString(string strArts)
        {
            _ListArts.Clear();

            if (!string.IsNullOrEmpty(strArts))
            {
                string[] SubArts = strArts.Split('§');

                foreach (string strArt in SubArts)
                {
                    if (!string.IsNullOrEmpty(strArt))
                    {
                        int nIdx = 0;

                        byte nVer = 0;
                        byte nTdb = 0;
                        int nIda = 0;
                        string strFrmQta = "";
                        string strFmtQta = "";

                        bool bScartaElemento = true;

                        //Decodifico la stringa includendo 5 informazioni f la subfrase
                        string[] SubArtInfos = strArt.Split('|');

                        // nIdx advances on every iteration, including the continue taken for a
                        // version other than 1, so after the loop it equals the record's field
                        // count.
                        for (int nI=0; nI<SubArtInfos.Length; nI++, nIdx++)
                        {
                            string strInfo = SubArtInfos[nI];
                            switch (nIdx)
                            {
                                case 0:
                                    nVer = (byte)CSGlobals.ParseStringToInt(strInfo);
                                    if (nVer != 1) continue;
                                    else bScartaElemento = false;
                                    break;
                                case 1:
                                    nTdb = (byte)CSGlobals.ParseStringToInt(strInfo);
                                    break;
                                case 2:
                                    nIda = CSGlobals.ParseStringToInt(strInfo);
                                    break;
                                case 3:
                                    strFrmQta = strInfo;
                                    break;
                                case 4:
                                    strFmtQta = strInfo;
                                    break;
                            }
                        }

                        // A record is kept only if its version is 1 and it has exactly five
                        // fields. "1|0|42|a|b" is kept, while "1|0|42" and "2|0|42|a|b" are
                        // dropped.
                        if (!bScartaElemento && nIdx == 5)
                        {
                            ReviLinkArticoloInfo acInfo = new ReviLinkArticoloInfo(nVer, nTdb, nIda, strFrmQta, strFmtQta);
                            _ListArts.Add(acInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entries are changed in place. When the lookup for an entry's database type and id gives
        /// a positive new id, the id is replaced and the database type is set to 0. A result of 0
        /// or -1 leaves the entry as it is. Returns true if any entry changed.
        /// </summary>
        public bool ChangeArtsFrom(ref ReviLinkChangedArts ChangedArts)
        {
            bool bChanged = false;
            foreach (ReviLinkArticoloInfo riArt in _ListArts)
            {
                int nNewId = ChangedArts.GetNewIdArt(riArt.nTipoDb, riArt.nIdArticolo);
                if (nNewId > 0)
                {
                    riArt.nTipoDb = 0;
                    riArt.nIdArticolo = nNewId;
                    bChanged = true;
                }
            }

            return bChanged;
        }

        public override string ToString()
        {
            string sRetVal = "";
            foreach (ReviLinkArticoloInfo riArt in _ListArts)
            {
                sRetVal += riArt.ToString();
            }
            return sRetVal;
        }
    }
}
