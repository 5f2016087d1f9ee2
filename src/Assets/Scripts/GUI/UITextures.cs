/*
 * NGUI widget subclasses that override OnFill to build their own geometry. UISpriteFade and
 * UITextureFade emit three quads across the widget, coloured so the outer edges take fadeColor and
 * the middle takes the widget's tint. UITextureCustom emits one vertex per entry in points, with
 * UVs mapped from those points into uvRect. UITiledTexture does no custom fill; it gives itself a
 * material and scales the texture so it repeats across the widget's size.
 */
using UnityEngine;

/// <summary>
/// Each fill writes 12 vertices, UVs and colours in matching order, so the three lists must stay
/// the same length.
/// </summary>
public class UISpriteFade : UISprite
{
    public float startFade = 0.2f;
			
    public Color fadeColor = Color.black;
			
    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        Color color = this.color;
        color.a = finalAlpha;
        Color32 c2 = (!premultipliedAlpha) ? color : NGUITools.ApplyPMA(color);
        Vector4 v = drawingDimensions;
        // Vertex split: f2 = 1 - 2*startFade scales both x edges toward the centre. With startFade
        // 0.2 and a 200-wide widget centred on its pivot (x = -100, z = 100), f2 = 0.6 and the
        // bands are -100..-60, -60..60 and 60..100, so each edge band is 20% of the width.
        float f = startFade * 2f;
        float f2 = 1f - f;
        Color32 f_f = (Color32)fadeColor;
				
        verts.Add(new Vector3(v.x, v.y));
        verts.Add(new Vector3(v.x, v.w));
        verts.Add(new Vector3(v.x * f2, v.w));
        verts.Add(new Vector3(v.x * f2, v.y));				
				
        verts.Add(new Vector3(v.x * f2, v.y));
        verts.Add(new Vector3(v.x * f2, v.w));
        verts.Add(new Vector3(v.z * f2, v.w));
        verts.Add(new Vector3(v.z * f2, v.y));
				
        verts.Add(new Vector3(v.z * f2, v.y));
        verts.Add(new Vector3(v.z * f2, v.w));
        verts.Add(new Vector3(v.z, v.w));
        verts.Add(new Vector3(v.z, v.y));
				
        // The UV split uses startFade itself, so with 0.2 the bands sample 0-20%, 20-80% and
        // 80-100% of the sprite, matching the vertex bands above when the widget is centred.
        f = startFade;
        f2 = 1f - f;
				
        Rect uv = outerUV;
        float u1 = Mathf.Lerp(uv.xMin, uv.xMax, f);
        float u2 = Mathf.Lerp(uv.xMin, uv.xMax, f2);
				
        uvs.Add(new Vector2(uv.xMin, uv.yMin));
        uvs.Add(new Vector2(uv.xMin, uv.yMax));
        uvs.Add(new Vector2(u1, uv.yMax));
        uvs.Add(new Vector2(u1, uv.yMin));
				
        uvs.Add(new Vector2(u1, uv.yMin));
        uvs.Add(new Vector2(u1, uv.yMax));
        uvs.Add(new Vector2(u2, uv.yMax));
        uvs.Add(new Vector2(u2, uv.yMin));
				
        uvs.Add(new Vector2(u2, uv.yMin));
        uvs.Add(new Vector2(u2, uv.yMax));
        uvs.Add(new Vector2(uv.xMax, uv.yMax));
        uvs.Add(new Vector2(uv.xMax, uv.yMin));
				
        // Only the two outermost vertices of the left quad and of the right quad get fadeColor, so
        // colour blends from fadeColor at each side edge to the tint at the band's inner edge.
        cols.Add(f_f);
        cols.Add(f_f);				
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);

        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(f_f);
        cols.Add(f_f);
    }
}

/// <summary>
/// Draws an arbitrary shape: each point becomes one vertex, and the vertices are emitted in the
/// order they appear in points.
/// </summary>
public class UITextureCustom : UITexture
{
    public Vector2[] points; 
	
	
    public bool roundUVs;
    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        Vector4 dim = drawingDimensions;
		
        foreach(var p in points)
        {
            // Points are taken in a -0.5..0.5 space; with a centred pivot, dim.x is -width/2, so a
            // point x of 0.5 lands at -0.5 * (-width/2) * 2 = width/2.
            verts.Add(new Vector3(-p.x * dim.x * 2f, -p.y * dim.y * 2f));
        }
			
        Texture tex = mainTexture;
        Vector2 min = new Vector2(uvRect.xMin, uvRect.yMin);
        Vector2 max = new Vector2(uvRect.xMax, uvRect.yMax);
			
        Vector2 uvMin = new Vector2(-0.5f, -0.5f);
        Vector2 uvMax = new Vector2(0.5f, 0.5f);
			
        foreach(var p in points)
        {
            if(roundUVs)
            {
                // A point's offset from -0.5 gives a 0..1 fraction across uvRect; e.g. p.x = 0.3
                // gives 0.8, which Round snaps to 1, so every vertex samples a uvRect corner.
                float nU = Mathf.Lerp(min.x, max.x, Mathf.Round((p.x - uvMin.x) / (uvMax.x - uvMin.x)));
                float nV = Mathf.Lerp(min.y, max.y, Mathf.Round((p.y - uvMin.y) / (uvMax.y - uvMin.y)));
                uvs.Add(new Vector2(nU, nV));
            }
            else
            {
                float nU = Mathf.Lerp(min.x, max.x, ((p.x - uvMin.x) / (uvMax.x - uvMin.x)));
                float nV = Mathf.Lerp(min.y, max.y, ((p.y - uvMin.y) / (uvMax.y - uvMin.y)));
                uvs.Add(new Vector2(nU, nV));
            }
        }
		
        Color uiColor = this.color;
        uiColor.a = finalAlpha;
        cols.Clear();
		
        foreach(var p in points)
        {
            cols.Add(uiColor);
        }
    }
}

/// <summary>
/// Same three-band fill as UISpriteFade, but taking UVs from uvRect instead of the sprite's outer
/// UVs.
/// </summary>
public class UITextureFade : UITexture
{
    public float startFade = 0.2f;
			
    public Color fadeColor = Color.black;
			
    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        Color color = this.color;
        color.a = finalAlpha;
        Color32 c2 = (!premultipliedAlpha) ? color : NGUITools.ApplyPMA(color);
        Vector4 v = drawingDimensions;
        float f = startFade * 2f;
        float f2 = 1f - f;
        Color32 f_f = (Color32)fadeColor;
				
        verts.Add(new Vector3(v.x, v.y));
        verts.Add(new Vector3(v.x, v.w));
        verts.Add(new Vector3(v.x * f2, v.w));
        verts.Add(new Vector3(v.x * f2, v.y));				
				
        verts.Add(new Vector3(v.x * f2, v.y));
        verts.Add(new Vector3(v.x * f2, v.w));
        verts.Add(new Vector3(v.z * f2, v.w));
        verts.Add(new Vector3(v.z * f2, v.y));
				
        verts.Add(new Vector3(v.z * f2, v.y));
        verts.Add(new Vector3(v.z * f2, v.w));
        verts.Add(new Vector3(v.z, v.w));
        verts.Add(new Vector3(v.z, v.y));
				
        f = startFade;
        f2 = 1f - f;
				
        uvs.Add(new Vector2(uvRect.xMin, uvRect.yMin));
        uvs.Add(new Vector2(uvRect.xMin, uvRect.yMax));
        // The split points are xMax scaled by f and f2, not interpolated from xMin; with uvRect
        // spanning 0..1 and startFade 0.2 they fall at u = 0.2 and 0.8.
        uvs.Add(new Vector2(uvRect.xMax * f, uvRect.yMax));
        uvs.Add(new Vector2(uvRect.xMax * f, uvRect.yMin));
				
        uvs.Add(new Vector2(uvRect.xMax * f, uvRect.yMin));
        uvs.Add(new Vector2(uvRect.xMax * f, uvRect.yMax));
        uvs.Add(new Vector2(uvRect.xMax * f2, uvRect.yMax));
        uvs.Add(new Vector2(uvRect.xMax * f2, uvRect.yMin));
				
        uvs.Add(new Vector2(uvRect.xMax * f2, uvRect.yMin));
        uvs.Add(new Vector2(uvRect.xMax * f2, uvRect.yMax));
        uvs.Add(new Vector2(uvRect.xMax, uvRect.yMax));
        uvs.Add(new Vector2(uvRect.xMax, uvRect.yMin));
				
        cols.Add(f_f);
        cols.Add(f_f);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(c2);
        cols.Add(f_f);
        cols.Add(f_f);
    }
}

/// <summary>
/// tileSize multiplies the repeat count on each axis.
/// </summary>
public class UITiledTexture : UITexture
{
    [SerializeField]
    public Vector2 tileSize = Vector2.one;
	
    void Awake()
    {
        // Repeat wrap mode lets UV scales above 1 tile the texture instead of stretching its edge
        // pixels.
        mainTexture.wrapMode = TextureWrapMode.Repeat;
    }

    void Update()
    {
        // The material is created once, on the first Update that finds it unset.
        if(material == null)
        {
            material = new Material(Shader.Find("Unlit/Transparent Colored"));
            material.mainTexture = mainTexture;
        }
		
        // Repeat count is widget size over texture size; e.g. width 512 on a 128-wide texture with
        // tileSize.x 1 gives a scale of 4.
        material.mainTextureScale = new Vector2((float)this.width / mainTexture.width * tileSize.x, (float)this.height / mainTexture.height * tileSize.y);
    }
}
