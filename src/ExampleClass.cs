/*
 * Merges every active child mesh into one mesh on this object at start, baking each child's
 * transform into world space and hiding the children.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

 [RequireComponent(typeof(MeshFilter))]
 [RequireComponent(typeof(MeshRenderer))]
 public class ExampleClass : MonoBehaviour {
 void Start() {
 MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
 CombineInstance[] combine = new CombineInstance[meshFilters.Length];
 
 for (int i = 0; i < meshFilters.Length; i++) {
 combine[i].mesh = meshFilters[i].sharedMesh;
 combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
 meshFilters[i].gameObject.SetActive(false);
 }
 transform.GetComponent<MeshFilter>().mesh = new Mesh();
 transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
 // GetComponentsInChildren also returns this object's own MeshFilter, so the loop deactivated this
 // object as well; this turns it back on.
 transform.gameObject.SetActive(true);
 }
 }
