/*
 * Waits two seconds after start, then loads the scene at build index 1.
 */
using UnityEngine;
using System.Collections;

public class LoaderLogo : MonoBehaviour {
    private void Start() {
        StartCoroutine("LogoWait");
    }
    private IEnumerator LogoWait() {
        yield return new WaitForSeconds(2f);
        Application.LoadLevel(1);
    }
}
