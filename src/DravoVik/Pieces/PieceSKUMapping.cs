/*
 * Holds one mapping entry: one or several input SKUs and one or several output SKUs, chosen by
 * m_HasMultipleInput and m_HasMultipleOutput. GetInput always turns the input side into an array.
 * The output side is exposed as it is, so callers check HasMultipleOutput to choose between
 * OutputList and OutputSKU.
 */
using UnityEngine;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Pieces
{
    public class PieceSKUMapping : MonoBehaviour
    {
        public string[] GetInput()
        {
            // Only the side the flag selects is read; the other serialized field is ignored even
            // when it is filled in.
            return m_HasMultipleInput ? GetArray(m_InputList) : GetArray(m_InputSKU);
        }

        #region Properties

        public bool HasMultipleOutput
        {
            get
            {
                return m_HasMultipleOutput;
            }
        }

        public PieceSKUList OutputList
        {
            get
            {
                return m_OutputList;
            }
        }

        public string OutputSKU
        {
            get
            {
                return m_OutputSKU;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A missing list or SKU gives an empty array, so PieceSKUMap's loop adds nothing for this
        /// mapping.
        /// </summary>
        private static string[] GetArray(PieceSKUList list)
        {
            return list == null ? new string[0] : list.GetAll();
        }

        private static string[] GetArray(string sku)
        {
            return sku == null ? new string[0] : new string[] { sku };
        }

        #endregion

        [HideInInspector]
        [SerializeField]
        private bool m_HasMultipleInput;

        [HideInInspector]
        [Subclass(typeof(PieceSKU))]
        [SerializeField]
        private string m_InputSKU;

        [HideInInspector]
        [SerializeField]
        private PieceSKUList m_InputList;

        [HideInInspector]
        [SerializeField]
        private bool m_HasMultipleOutput;

        [HideInInspector]
        [Subclass(typeof(PieceSKU))]
        [SerializeField]
        private string m_OutputSKU;

        [HideInInspector]
        [SerializeField]
        private PieceSKUList m_OutputList;
    }
}
