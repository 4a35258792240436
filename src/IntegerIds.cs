/*
 * Hands out integer ids from a contiguous range that starts at a minimum, tracking each slot with
 * a boolean availability flag. Reset rebuilds the flags and can mark ids already in use, NewId
 * takes the lowest free id, and ReleaseId frees one again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ReviLink2k25n
{
    internal class IntegerIds
    {
        /// <summary>
        /// Stays 0 when the constructor gets a non-positive minimum; a non-positive maxCount leaves
        /// _maxCount at 0, which makes every id invalid and NewId return -1.
        /// </summary>
        private int _minId;
        private int _maxCount;
        private List<bool> _availableIds = new List<bool>();

        public IntegerIds(int minId, int maxCount)
        {
            if (minId > 0)
            {
                _minId = minId;
            }

            if (maxCount > 0)
            {
                _maxCount = maxCount;
            }

            Reset();
        }

        public void Reset(IEnumerable<int> employedIds = null)
        {
            // Example: minId 100 and maxCount 100 give 100 free slots for ids 100 through 199.
            _availableIds = Enumerable.Repeat(true, _maxCount).ToList();
            if (employedIds == null)
            {
                return;
            }
            foreach (var id in employedIds)
            {
                // Out-of-range ids are ignored rather than throwing, and duplicates simply mark
                // the same slot again.
                if (IsValidId(id))
                {
                    _availableIds[id - _minId] = false;
                }
            }
        }

        public int NewId()
        {
            // The lowest free slot wins, so released ids are reused before higher ones; -1 signals
            // that the range is exhausted.
            var i = _availableIds.IndexOf(true);
            if (i < 0)
            {
                return -1;
            }

            _availableIds[i] = false;
            return _minId + i;
        }

        public void ReleaseId(int id)
        {
            if (!IsValidId(id))
            {
                return;
            }
            _availableIds[id - _minId] = true;
        }
        public bool IsValidId(int id)
        {
            if (id - _minId < 0)
            {
                return false;
            }
            if (id - _minId >= _maxCount)
            {
                return false;
            }
            return true;
        }
    }
}
