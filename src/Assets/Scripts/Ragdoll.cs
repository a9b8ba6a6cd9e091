/*
 * Ragdoll that destroys itself five seconds after it starts and takes its vignette with it.
 * CameraON turns on the camera, moves the vignette to full screen and fades it, and TeamA and
 * TeamB swap the body material.
 */
using UnityEngine;
using System.Collections;

public class Ragdoll : MonoBehaviour {

    public GameObject bodyMesh;
    public Texture2D teamTexB;
    public GameObject cam;
    public Transform vig;

    void Start()
    {
        Destroy(gameObject, 5);
    }

    IEnumerator CameraON()
    {
        cam.active = true;
        vig.parent = null;
        vig.position = Vector3.zero;
        vig.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        while (true)
        {
            Color vigColor = vig.guiTexture.color;
            // Alpha drops 0.05 per second, so an opaque vignette takes 20 seconds to clear, longer
            // than the ragdoll lives.
            vigColor.a -= Time.deltaTime * 0.05f;
            vig.guiTexture.color = vigColor;
            yield return null;
        }
    }

    void TeamB(Material teamMat)
    {
        bodyMesh.renderer.material = teamMat;
    }

    void TeamA(Material teamMat)
    {
        bodyMesh.renderer.material = teamMat;
    }

    void OnDestroy()
    {
        // CameraON may have unparented the vignette, so it would not go with this object; it is
        // destroyed by name here.
        Destroy(vig.gameObject);
    }
}
