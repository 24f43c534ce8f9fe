/*
 * Animates a title-screen character with two states, dispatched each frame by Update. RandomWalk
 * paces it between x = -500 and 500 and adds occasional hops. RunAway moves it through the fixed
 * runAwaySettings waypoints while shrinking it, then calls the supplied callback. The sprite is
 * faced by the sign of its scale.x. Awake caches the sprite and the starting local position, whose
 * y the walk returns to.
 */
using UnityEngine;
using System;

public class TitleCharaController : MonoBehaviour
{
    private tk2dSprite  sprite;
    /// <summary>
    /// Seconds until the next direction choice. dir starts at 0, so the character stands still for
    /// the first three seconds.
    /// </summary>
    private float       timer = 3.0f;
    private float       dir;    // 移動方向
    private float       speed = 300.0f; // 移動速度
    private Vector3     originalPos;

    /// <summary>
    /// Negative values count up to the next hop, so the first hop starts five seconds in.
    /// </summary>
    private float       jumpCounter = -5.0f;

    private enum State
    {
        RandomWalk,
        RunAway,
    }

    private State state;

    private System.Action 	afterRunAway;

    private int             runAwayCount = 0;
    private float           counter = 0.0f;

    private Vector3         fromPos;
    private Vector3         fromScale;

    private struct RunAwaySetting
    {
        public float time;
        public Vector3 toPos;
        public Vector3 scale;

        public RunAwaySetting(float _time, Vector3 _toPos, Vector3 _scale)
        {
            time = _time;
            toPos = _toPos;
            scale = _scale;
        }
    }

    /// <summary>
    /// Waypoints in pathRoot's local space. Each leg reaches its toPos and scale over its time in
    /// seconds. The 13 legs alternate sides and shrink to 0.05, taking 12 × 0.2 + 0.1 = 2.5 seconds
    /// in all.
    /// </summary>
    private RunAwaySetting[] runAwaySettings =
    {
        new RunAwaySetting(0.2f, new Vector3(-220, 60, 0), new Vector3(1.0f, 1.0f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(330, 217-60, 0), new Vector3(0.9f, 0.9f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(-280, 277, 0), new Vector3(0.8f, 0.8f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(274, 401, 0), new Vector3(0.7f, 0.7f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(-252, 474, 0), new Vector3(0.6f, 0.6f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(179, 541, 0), new Vector3(0.5f, 0.5f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(-134, 621, 0), new Vector3(0.4f, 0.4f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(117, 651, 0), new Vector3(0.3f, 0.3f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(-133,696, 0), new Vector3(0.2f, 0.2f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(82, 737, 0), new Vector3(0.15f, 0.15f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(-150, 782, 0), new Vector3(0.1f, 0.1f, 1.0f)),
        new RunAwaySetting(0.2f, new Vector3(41, 790, 0), new Vector3(0.05f, 0.05f, 1.0f)),
        new RunAwaySetting(0.1f, new Vector3(-9, 809, 0), new Vector3(0.05f, 0.05f, 1.0f)),
    };

    private void Awake()
    {
        sprite = GameObjectHelper.GetComponent<tk2dSprite>(gameObject);
        originalPos = gameObject.transform.localPosition;
    }

    void Update()
    {
        // The array is indexed by the enum value, so its order must match State: 0 is RandomWalk
        // and 1 is RunAway.
        Action[] updates = { RandomWalk, RunAwayAction };
        updates[(int)state]();
    }

    private void RandomWalk()
    {
        timer -= Time.deltaTime;

        var pos = gameObject.transform.localPosition;
        pos.x += dir * Time.deltaTime * speed;
        pos.x = Mathf.Min(Mathf.Max(pos.x, -500), 500);
        pos.y = originalPos.y;

        gameObject.transform.localPosition = pos;

        if (dir < 0)
            sprite.scale = new Vector3(-1.0f, 1.0f, 1.0f);
        else if (0 < dir)
            sprite.scale = new Vector3(1.0f, 1.0f, 1.0f);

        if (timer <= 0)
        {
            var r = UnityEngine.Random.value;
            // The next choice comes in 1 to 3 seconds.
            timer = 1.0f + r * 2.0f;

            r = UnityEngine.Random.value;
            // This is the chance of heading right: 1 left of x = -360, 0 right of 360, 0.6 left of
            // centre and 0.2 otherwise. Left is taken below 0.8, and the character stands still
            // above that. Example at x = 100: r = 0.1 goes right, 0.5 goes left and 0.9 stops.
            float value =
                (pos.x < -360) ? 1.0f :
                (360 < pos.x) ? 0.0f :
                (pos.x < 0) ? 0.6f : 0.2f;

            if (r < value)
                dir = 1;
            else if (r < 0.8f)
                dir = -1;
            else
                dir = 0.0f;
        }

        jumpCounter += Time.deltaTime;
        // A hop lasts 0.25 s. sin(t·4π)·30 peaks at 30 units at t = 0.125 and is back to 0 at
        // 0.25. The counter then resets to between -1 and -4, giving a 1 to 4 second wait.
        if (0 < jumpCounter)
        {
            if (0.25f < jumpCounter)
                jumpCounter = -1.0f - UnityEngine.Random.value * 3.0f;
            else
            {
                pos.y = originalPos.y + Mathf.Sin(jumpCounter * Mathf.PI * 4.0f) * 30.0f;
                gameObject.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Reparenting comes first, so fromPos and fromScale are read in pathRoot's local space as the
    /// start of the first leg. whenEnd is stored for when the last leg ends.
    /// </summary>
    public void RunAway(Transform pathRoot, System.Action whenEnd)
    {
        state = State.RunAway;
        afterRunAway = whenEnd;
        gameObject.transform.parent = pathRoot;
        fromPos = gameObject.transform.localPosition;
        fromScale = gameObject.transform.localScale;

        sprite.SetSprite("00480_back");
        SetCharaDir(gameObject.transform.localPosition.x, runAwaySettings[0].toPos.x);
    }

    private void RunAwayAction()
    {
        // Once runAwayCount reaches the array length, nothing more runs, so the callback fires
        // only once.
        if (runAwaySettings.Length <= runAwayCount)
            return;
        var setting = runAwaySettings[runAwayCount];

        counter += Time.deltaTime;
        if (setting.time <= counter)
        {
            ++runAwayCount;
            // After a middle leg, it snaps to that leg's target, which becomes the next leg's
            // start, and faces the next target. After the final leg, it only calls the callback.
            if (runAwayCount != runAwaySettings.Length)
            {
                gameObject.transform.localPosition = (fromPos = setting.toPos);
                SetCharaDir(fromPos.x, runAwaySettings[runAwayCount].toPos.x);
                gameObject.transform.localScale = (fromScale = setting.scale);
                counter = 0;
            }
            else
            {
                if (afterRunAway != null)
                    afterRunAway();
            }
        }
        else
        {
            // rate rises from 0 toward 1 over the leg. For example, 0.1 s into a 0.2 s leg gives
            // 0.5, halfway between fromPos and toPos.
            var rate = counter / setting.time;
            gameObject.transform.localPosition = Vector3.Lerp(fromPos, setting.toPos, rate);
            gameObject.transform.localScale = Vector3.Lerp(fromScale, setting.scale, rate);
        }
    }

    /// <summary>
    /// Keeps the scale's magnitude and sets only its sign. It is negative when heading toward
    /// larger x and positive otherwise, including equal x.
    /// </summary>
    private void SetCharaDir(float fromX, float toX)
    {
        var scale = sprite.scale;

        scale.x = (fromX < toX) ?
            -Mathf.Abs(scale.x) :
            Mathf.Abs(scale.x);

        sprite.scale = scale;
    }
}
