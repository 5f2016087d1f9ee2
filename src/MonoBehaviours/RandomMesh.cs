using UnityEngine;

public class RandomMesh : MonoBehaviour 
{
    public Mesh[] _meshes;

	void Awake ()
    {
		if(_meshes.Length > 0)
        {
            // Integer Random.Range excludes the upper bound, so ID is always a valid index.
            int ID = Random.Range(0, _meshes.Length);
            Mesh SelectedMesh = _meshes[ID];
            GetComponent<MeshFilter>().mesh = SelectedMesh;
        }
	}

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
