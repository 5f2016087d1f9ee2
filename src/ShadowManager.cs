/*
 * Draws flat blob shadows on the board for registered PShadow objects, either as quads in one
 * shared mesh or as particles of one particle system, chosen by UseMeshRenderer in Awake. Objects
 * join the static Shadows list through AddShodow and leave it through RemoveShadow or when their
 * parent is gone. Each Update places one quad or particle per visible shadow at the parent's
 * position, flattened to a fixed height.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ShadowManager : MonoBehaviour {
    static public ShadowManager Instance;

    public bool UseMeshRenderer = false;
    public Material material;
    /// <summary>
    /// Caps the quads or particles allocated in Awake; shadows beyond this number aren't drawn.
    /// </summary>
    public int maxShadows = 10;

    ParticleSystem system;
    ParticleSystem.Particle[] particles;

    Mesh mesh;
    int[] trngs;
    Color32[] colors;

    static List<ShadowInstance> Shadows = new List<ShadowInstance>();

    private void OnDestroy()
    {
        Instance = null;
        Shadows.Clear();
    }

    public void Clear()
    {
        Shadows.Clear();
    }

    private void Awake()
    {
        // A second manager logs and returns before building anything, which leaves the first one
        // as Instance.
        if (Instance != null)
        {
            Debug.LogError("More than one ShadowManager in scene.", Instance.gameObject);
            return;
        }

        Instance = this;

        if(UseMeshRenderer)
        {
            int count = maxShadows;
            verts = new Vector3[4 * count];
            trngs = new int[6 * count];
            Vector2[] UVs = new Vector2[count * 4];
            
            colors = new Color32[count * 4];

            for (int i = 0; i < count; i++)
            {
                // Each shadow owns four vertices and two triangles, (0,2,3) and (0,1,2) relative
                // to its first vertex; for i = 1 that gives indices 4,6,7 and 4,5,6.
                trngs[i * 6] = i * 4;
                trngs[i * 6 + 1] = i * 4 + 2;
                trngs[i * 6 + 2] = i * 4 + 3;

                trngs[i * 6 + 3] = i * 4;
                trngs[i * 6 + 4] = i * 4 + 1;
                trngs[i * 6 + 5] = i * 4 + 2;

                UVs[i * 4] = new Vector2(0, 0);
                UVs[i * 4 + 1] = new Vector2(0, 1);
                UVs[i * 4 + 2] = new Vector2(1, 1);
                UVs[i * 4 + 3] = new Vector2(1, 0);

                colors[i * 4] = new Color32(255, 255, 255, 255);
                colors[i * 4 + 1] = new Color32(255, 255, 255, 255);
                colors[i * 4 + 2] = new Color32(255, 255, 255, 255);
                colors[i * 4 + 3] = new Color32(255, 255, 255, 255);

                // Places every quad at the origin at unit size until UpdateMesh moves it.
                SetQuad(Vector3.one, i, Vector3.zero);
            }

            mesh = new Mesh();
            mesh.vertices = verts;
            mesh.triangles = trngs;
            mesh.uv = UVs;
            mesh.colors32 = colors;

            // The bounds are fixed and large because vertices move every frame without the bounds
            // being recalculated, which keeps the mesh from being culled.
            mesh.bounds = new Bounds(Vector3.zero, new Vector3(2048, 2048));


            mesh.RecalculateNormals();

            mesh.MarkDynamic();

            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
        }
        else
        {
            system = gameObject.AddComponent<ParticleSystem>();

            // Emission stays off; all particles are emitted once here, and Update only repositions
            // them and renews their lifetime.
            system.enableEmission = false;
            system.simulationSpace = ParticleSystemSimulationSpace.World;
            system.emissionRate = 0;
            system.maxParticles = maxShadows;

            system.GetComponent<Renderer>().material = material;
            (system.GetComponent<Renderer>() as ParticleSystemRenderer).renderMode = ParticleSystemRenderMode.Mesh;

            particles = new ParticleSystem.Particle[system.maxParticles];
            system.Emit(particles.Length);
        }
    }

    /// <summary>
    /// Writes a flat quad on the XZ plane centred on position; size (2, y, 4) at the origin gives
    /// corners (-1,0,-2), (-1,0,2), (1,0,2) and (1,0,-2).
    /// </summary>
    public void SetQuad(Vector3 size, int index, Vector3 position)
    {
        verts[index * 4] = position + new Vector3(-.5f * size.x, 0, -.5f * size.z);
        verts[index * 4 + 1] = position + new Vector3(-.5f * size.x, 0, .5f * size.z);
        verts[index * 4 + 2] = position + new Vector3(.5f * size.x, 0, .5f * size.z);
        verts[index * 4 + 3] = position + new Vector3(.5f * size.x, 0, -.5f * size.z);
    }


    public static void AddShodow(PShadow target, Vector3 size, float alpha)
    {
        Shadows.Add(new ShadowInstance(target, size, alpha));

    }

    public static void RemoveShadow(PShadow pShadow)
    {
        // Removes only the first entry whose parent matches.
        for (int i = 0; i < Shadows.Count; i++)
        {
            if (Shadows[i].parent == pShadow)
            {
                Shadows.RemoveAt(i);
                break;
            }
        }
    }

    
    void UpdateMesh()
    {
        int count = 0;
        // The cap counts list entries, so shadows that are skipped still use up places.
        for (int i = 0; i < Shadows.Count && i < maxShadows; i++)
        {
            ShadowInstance s = Shadows[i];
            //if this instance is dead, remove it
            if (!s.parent&&s.t<0)
            {
                // i-- makes the loop check the entry that shifts into this index.
                Shadows.RemoveAt(i);
                i--;
                continue;
            }
            else if (s.parent  && !s.parent.gameObject.activeInHierarchy)//shadow is toggled off. do not draw it
            {
                continue;
            }


            Vector3 pos = s.lastPosition;
            // A live parent's position is remembered so that an orphaned shadow keeps fading where
            // its object last was.
            if (s.parent)
            {
                pos = s.parent.transform.position;
                s.lastPosition = pos;
            }


            float boardHeight = 0.001f;

            if (Board.Current != null)
            {
                boardHeight = Board.Current.transform.position.y;
            }

            // Shadows far below the board aren't drawn, but orphans keep fading here so they are
            // eventually removed.
            if (pos.y < -50 + boardHeight)
            {
                if (!s.parent)
                {
                    s.t -= Time.deltaTime * 5;
                    Shadows[i] = s;
                }
                continue;
            }


            pos.y = boardHeight;


            // count, not i, picks the quad, so drawn shadows pack into the first quads; the size
            // used is the previous frame's, because currSize is updated after this.
            SetQuad(s.currSize, count, pos);
            byte alpha = (byte)(s.alpha * 255);
            colors[count * 4] = new Color32(255, 255, 255, alpha);
            colors[count * 4 + 1] = new Color32(255, 255, 255, alpha);
            colors[count * 4 + 2] = new Color32(255, 255, 255, alpha);
            colors[count * 4 + 3] = new Color32(255, 255, 255, alpha);
            

            // Orphans shrink with t falling at 5 per second, going from 1 to below 0 in about 0.2
            // s; live shadows grow with t rising at 2 per second and reach full size after 0.5 s.
            if (!s.parent)
            {
                s.currSize = Vector3.Lerp(Vector3.zero, s.size, s.t);
                s.t -= Time.deltaTime * 5;
            }
            else if (s.t < 1)
            {
                s.currSize = Vector3.Lerp(Vector3.zero, s.size, s.t);
                s.t += Time.deltaTime * 2;
            }
            else
            {
                s.t = 1;
                s.currSize = s.size;
            }

            Shadows[i] = s;

            count++;
        }

        // Collapses every unused quad to a point so that no stale shadow stays visible.
        for (int i = count * 4; i < verts.Length; i++)
        {
            verts[i] = Vector3.zero;
        }

        mesh.colors32 = colors;
        mesh.vertices = verts;
    }

    void Update()
    {
        GetComponent<Renderer>().enabled = GameManager.Tracked() && Shadows.Count > 0;
        if(!GetComponent<Renderer>().enabled)
        {
            return;
        }

        if (UseMeshRenderer)
        {
            UpdateMesh();
            return;
        }

        system.GetParticles(particles);
        for (int i = 0; i < particles.Length; i++)
        {
            // Every particle's lifetime is renewed each frame so that none expire while emission
            // is off.
            particles[i].remainingLifetime = 10;
        }



        int count = 0;
        for (int i = 0; i < Shadows.Count && i < particles.Length; i++)
        {
            ShadowInstance s = Shadows[i];

            //if this instance is dead, remove it
            if (!s.parent)
            {
                // Unlike the mesh path, an orphan is dropped at once, without fading.
                Shadows.RemoveAt(i);
                i--;
                continue;
            }
            else if (!s.parent.gameObject.activeInHierarchy)//shadow is toggled off. do not draw it
            {
                continue;
            }

            Vector3 pos = s.parent.transform.position;


            if(pos.y<-50)
            {
                continue;
            }


            pos.y = 1f;


            particles[count].size = s.size.x;
            particles[count].position = pos;
            particles[count].remainingLifetime = 10;

            count++;
        }

        if (particles.Length < Shadows.Count)
        {
            DebugEx.LogWarning("Too Much Shadows");
        }
        // Only the first count particles are shown.
        system.SetParticles(particles, count);

        if (Board.Current != null)
        {
            Transform cam = GameManager.Instance.mainCamera.transform;
            // Moves this object to the midpoint between camera and board, at half the camera's
            // height; this is reached only in particle mode.
            Vector3 newPos = (cam.position + Board.Current.transform.position) / 2;
            newPos.y = cam.transform.position.y / 2;
            transform.position = newPos;
        }

    }
}
