/*
 * Exposes one serialized SKU string, marked with the Subclass attribute for PieceSKU in the same
 * way as PieceSKUMapping's SKU fields.
 */
using UnityEngine;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Pieces
{
    public class SerializedPieceSKU : MonoBehaviour
    {
        #region Properties

        public string SKU
        {
            get
            {
                return m_SKU;
            }
        }

        #endregion

        [Subclass(typeof(PieceSKU))]
        [SerializeField]
        private string m_SKU;
    }
}
