/*
 * Turns one touch that begins on the knob's GUITexture into a stick position from -1 to 1 on each
 * axis, and moves the knob with it. It follows that finger until the finger ends or is canceled;
 * with no finger, position goes to zero and the knob snaps back to defaultRect.
 */
using UnityEngine;
using System.Collections;

public class Joystick : MonoBehaviour {

    public Vector2 position;
    public Rect defaultRect;
    private GUITexture gui;
    private int fingerId = -1;

    void Start()
    {
        gui = guiTexture;
        defaultRect = gui.pixelInset;
    }

    // defaultRect has been moved to a thumb that landed: the knob rests there and takes that thumb
    public void New()
    {
        if (!gui) gui = guiTexture;
        gui.pixelInset = defaultRect;
        position = Vector2.zero;
        fingerId = -1;
    }

    void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            if (fingerId == -1 && touch.phase == TouchPhase.Began && gui.HitTest(touch.position)) fingerId = touch.fingerId;
            if (touch.fingerId != fingerId) continue;
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                fingerId = -1;
                continue;
            }
            Vector2 half = new Vector2(defaultRect.width / 2, defaultRect.height / 2);
            // A touch on the rect's right edge gives (x − left − half) / half = 1, and one at its
            // centre gives 0. The clamp holds a finger dragged past the edge at ±1.
            position.x = Mathf.Clamp((touch.position.x - defaultRect.x - half.x) / half.x, -1, 1);
            position.y = Mathf.Clamp((touch.position.y - defaultRect.y - half.y) / half.y, -1, 1);
            gui.pixelInset = new Rect(defaultRect.x + position.x * half.x, defaultRect.y + position.y * half.y, defaultRect.width, defaultRect.height);
        }
        if (fingerId == -1)
        {
            position = Vector2.zero;
            gui.pixelInset = defaultRect;
        }
    }
}
