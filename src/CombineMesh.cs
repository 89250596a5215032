/*
 * At start, merges the meshes of this object and all its children into one new mesh on this
 * object's MeshFilter, baking each piece's world transform, then hides the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class CombineMesh : MonoBehaviour {
    
    // Use this for initialization
    void Start() {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        int n = meshFilters.Length;
        CombineInstance[] combineInstance = new CombineInstance[n];
        for (int i = 0; i < n; i++) {
            combineInstance[i].mesh = meshFilters[i].sharedMesh;
            combineInstance[i].transform = meshFilters[i].transform.localToWorldMatrix;                 //boss所在场景是通过mesh luminary制作，需要手动组合合并的部分
            meshFilters[i].gameObject.SetActive(false);
        }
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combineInstance);
        // GetComponentsInChildren includes this object's own MeshFilter, so the loop deactivated
        // it too; reactivating it shows the combined mesh.
        transform.gameObject.SetActive(true);
    }
}
