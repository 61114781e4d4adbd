using UnityEngine;

using DravoVik.Pieces;


namespace Zoo.Pieces
{
    /// <summary>
    /// Piece for the gator; UpdateGator has an empty body.
    /// </summary>
    public class GatorDriver : Piece
    {
        public GatorDriver() { }

        public void UpdateGator()
        {
            
        }
    }
}
