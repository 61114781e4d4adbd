/*
 * Stores the pieces of one SKU under its own object, with a child "Pool Container" holding the
 * pieces ready to hand out. Initialize remembers the source piece and, for a single-stock entry,
 * moves it straight into the container. Depool clones the source into the container when it is
 * empty and returns a piece found there, while Pool moves a returned piece back into the
 * container.
 */
using UnityEngine;

namespace DravoVik.Pieces
{
	public class PiecePool : MonoBehaviour
	{
		/// <summary>
		/// Must run before Pool or Depool, which use the container and source set here.
		/// </summary>
		public void Initialize (IPiece piece, bool single) 
		{
			piece.Moveable.SetParent (Transform);
			
			SourcePieceGameObject
				= piece.Moveable.gameObject;


			CreatePoolContainer ();

			if (single) {
				SourcePieceGameObject.transform.parent = PoolContainer;
			}
		}


		public void Pool (IPiece piece)
		{
			piece.Moveable.SetParent (PoolContainer);
		}


		public IPiece Depool ()
		{
			if (PoolContainer.childCount < 1)
			{
				InflatePool ();
			}

			// Inactive pieces must be included because the pool object itself is inactive. The
			// piece found is left where it is.
			return PoolContainer.GetComponentInChildren<IPiece> (true);
		}

		public Transform Transform {
			get {
				return transform;
			}
		}
		
		private GameObject SourcePieceGameObject {
			get;
			set;
		}

		private Transform PoolContainer {
			get;
			set;
		}

		private void CreatePoolContainer ()
		{
			if (!PoolContainer)
			{
				GameObject poolContainerGameObject
					= new GameObject ("Pool Container");

				poolContainerGameObject.transform.parent = Transform;
					
				PoolContainer 
					= poolContainerGameObject.transform;		
			}
		}

		/// <summary>
		/// Instantiate adds "(Clone)" to the name, so the source name is copied back.
		/// </summary>
		private void InflatePool ()
		{
			CreatePoolContainer ();

			GameObject clone
				= Instantiate (SourcePieceGameObject);

			clone.name
				= SourcePieceGameObject.name;

			clone.transform.parent
				= PoolContainer;
		}
	}
}
