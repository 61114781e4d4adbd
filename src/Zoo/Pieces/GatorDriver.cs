using UnityEngine;

using DravoVik.Pieces;


namespace Zoo.Pieces
{
    /// <summary>
    /// Piece for the gator.
    /// </summary>
    public class GatorDriver : Piece
    {
        public GatorDriver() { }

        public void UpdateGator()
        {
            
        }
    }
}
