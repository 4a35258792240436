using System.Collections;

namespace ReviLink2k25n
{
    public class ReviLinkChangedArt
    {
        public int nOldTipoDb;
        public int nOldIdArt;
        public int nNewIdArt;
        public ReviLinkChangedArt()
        {
            nOldTipoDb = 0;
            nOldIdArt = 0;
            nNewIdArt = 0;
        }
        public ReviLinkChangedArt(int nTODb, int nOId, int nNId)
        {
            nOldTipoDb = nTODb;
            nOldIdArt = nOId;
            nNewIdArt = nNId;
        }
    };

    /// <summary>
    /// Lookup table from (old tipoDb, old id) to a new article id, searched linearly.
    /// </summary>
    public class ReviLinkChangedArts
    {
        public void AddArtInfo(int nOTipoDb, int nOIdArt, int nIdArt)
        {
            // The first mapping added for a key wins; later duplicates are ignored unless the
            // stored new id is 0 or negative, and then the new mapping is put first, where the
            // lookup finds it.
            if (GetNewIdArt(nOTipoDb, nOIdArt) <= 0)
            {
                ReviLinkChangedArt acInfo = new ReviLinkChangedArt(nOTipoDb, nOIdArt, nIdArt);
                _ListArts.Insert(0, acInfo);
            }
        }

        public int GetNewIdArt(int nOTipoDb, int nOIdArt)
        {
            foreach (ReviLinkChangedArt acInfo in _ListArts)
            {
                if (acInfo.nOldTipoDb == nOTipoDb && acInfo.nOldIdArt == nOIdArt) return acInfo.nNewIdArt;
            }

            return -1;
        }

        public bool IsEmpty()
        {
            return _ListArts.Count > 0 ? false : true;
        }

        private ArrayList _ListArts = new ArrayList();
    }

    internal static class DeveloperVariables
    {
        public static bool FastCache = true;
    }
    
}
