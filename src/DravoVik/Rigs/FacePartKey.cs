namespace DravoVik.Rigs
{
    /// <summary>
    /// Which face part a mesh of a FaceExpression is for; the values index the expression's meshes.
    /// </summary>
    public enum FacePartKey
    {
        Mouth,
        Eyes
    }
}
