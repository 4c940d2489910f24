using UnityEngine;

/// <summary>
/// A sprite of the 3-D map, drawn from a mesh atlas.
/// </summary>
public class MeshAtlas : UISprite
{
}
