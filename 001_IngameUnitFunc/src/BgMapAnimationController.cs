/*
 * Oscillates this transform every frame in one of four ways, chosen by type, using the sine of a
 * time counter multiplied by speed. Position modes add the offset to the local position captured
 * in Awake, so the object swings around its start point.
 */
using System;
using UnityEngine;

public class BgMapAnimationController : MonoBehaviour
{
    public enum Type
    {
        Scale,
        UpDown,
        LeftRight,
        Shake,
    }

    [SerializeField]
    Type type;

    [SerializeField]
    float speed = Mathf.PI * 2.0f;

    [SerializeField]
    float scale = 0.1f;

    Vector3 originalPosition;

    float counter;

    void Awake()
    {
        this.originalPosition = this.transform.localPosition;
    }

    void Update()
    {
        // The array order must match the enum order, because the enum value is used as the index.
        Action[] actions = {
            ScaleAction,
            UpDownAction,
            LeftRightAction,
            ShakeAction,
        };

        actions[(int)this.type]();
    }

    void ScaleAction()
    {
        // With scale 0.1, the size swings between 0.9 and 1.1; the counter advances after use, so
        // the first frame has no offset.
        float addScale = 1.0f + Mathf.Sin(counter * speed) * scale;
        this.transform.localScale = new Vector3(addScale, addScale, 1.0f);
        counter += Time.deltaTime;
    }

    void UpDownAction()
    {
        float addPosition = Mathf.Sin(counter * speed) * scale;

        this.transform.localPosition = this.originalPosition + new Vector3(0, addPosition, 0);
        counter += Time.deltaTime;
    }

    void LeftRightAction()
    {
        float addPosition = Mathf.Sin(counter * speed) * scale;

        this.transform.localPosition = this.originalPosition + new Vector3(addPosition, 0, 0);
        counter += Time.deltaTime;
    }

    void ShakeAction()
    {
        float angle = Mathf.Sin(counter * speed) * scale;

        this.transform.localRotation = Quaternion.Euler(0, 0, angle);
        counter += Time.deltaTime;
    }
}
