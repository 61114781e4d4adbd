/*
 * Looks up a PieceSKUMapping by SKU string. On the first lookup it gathers every PieceSKUMapping
 * below this object and indexes each input SKU they report. When two mappings claim the same SKU,
 * the first one found keeps it and a warning is logged against the later one. PieceSKU is the
 * empty abstract base type passed to the Subclass attribute on SKU fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Pieces
{
    public abstract class PieceSKU {}

    public class PieceSKUMap : MonoBehaviour
    {
        /// <summary>
        /// Returns null for a null or unknown SKU instead of throwing.
        /// </summary>
        public PieceSKUMapping GetMapping(string sku)
        {
            return sku != null && Mappings.ContainsKey(sku) ? Mappings[sku] : null;
        }

        #region Properties

        private Dictionary<string, PieceSKUMapping> Mappings
        {
            get
            {
                // Built once on first use, so mappings added or changed afterwards are not seen.
                m_Mappings = m_Mappings ?? FindMappings();

                return m_Mappings;
            }
        }

        private Dictionary<string, PieceSKUMapping> m_Mappings;

        #endregion

        #region Methods

        private Dictionary<string, PieceSKUMapping> FindMappings()
        {
            Dictionary<string, PieceSKUMapping> mappings = new Dictionary<string, PieceSKUMapping>();

            foreach (PieceSKUMapping mapping in GetComponentsInChildren<PieceSKUMapping>())
            {
                foreach (string sku in mapping.GetInput())
                {
                    if (mappings.ContainsKey(sku))
                    {
                        Debug.LogWarningFormat(mapping, "{0} is already mapped", Type.GetType(sku));
                    }
                    else
                    {
                        mappings.Add(sku, mapping);
                    }
                }
            }

            return mappings;
        }

        #endregion
    }
}
