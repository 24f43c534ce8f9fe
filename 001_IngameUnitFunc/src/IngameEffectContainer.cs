/*
 * Plays scripted pickup, drop and rescue effects by moving and scaling a wrapper object frame by
 * frame, then destroying it. Each static routine receives the wrapper built by SetEffect. Every
 * routine except Routine_Effect_GetItem hides the wrapped effect while a delay count is yielded.
 * Each routine then runs fixed-length phases, and each phase lerps position or scale from a
 * captured start to a target through an easing function, yielding once per step. Homing phases
 * call the destination delegate on every step, so a moving target is tracked. The instance side
 * only creates a SingleCoroutineUpdater, ticks it from FixedUpdate and wraps the effect in
 * SetEffect.
 */
using System.Collections;
using UnityEngine;
using System;

public class IngameEffectContainer : MonoBehaviour {
    /// <summary>
    /// Created fresh in Awake, so any value assigned in the Inspector is replaced; FixedUpdate
    /// advances it once per physics step.
    /// </summary>
    public SingleCoroutineUpdater coroutineUpdater;
    /// <summary>
    /// Wrapped child set by SetEffect; every routine except Routine_Effect_GetItem calls SetActive
    /// on it, so it must be assigned before those routines start.
    /// </summary>
    public GameObject effect;


//-------------------------------------------let's spilt line----------------------------------------------------
    //トレジャー出現
    public static IEnumerator Routine_Effect_GetItem(IngameEffectContainer cont, float delaySec = 0f, Action onEnd = null) {
        // Later phases scale relative to this 1.5 base; the first phase still writes its own
        // lerped scale from 1 to 1.5 on each step.
        float baseScale = 1.5f;
        cont.transform.localScale = Vector3.one * baseScale;
        //上に
        {
            Vector3 scale1 = Vector3.one;
            Vector3 scale2 = baseScale * Vector3.one;
            Vector3 pos1 = cont.transform.localPosition;
            // The rise is along local Z: 56 units here, then 8 back in the next phase, so the item
            // settles 48 above where it started.
            Vector3 pos2 = cont.transform.localPosition + new Vector3(0f, 0f, 56);

            int frameMax = IngameHelper.SecToFxFrame(0.2f);
            // The inclusive bound gives frameMax + 1 steps with t running from 0 to exactly 1, so
            // the last step lands on pos2 and scale2 before the next phase captures its start.
            for (int i = 0; i <= frameMax; i++) {
                float t = (float)i / frameMax;
                Vector3 curPos = VectorHelper.Lerp(pos1, pos2, t, EasingFuncs.EaseOutSine);
                cont.transform.localPosition = curPos;
                //拡大する
                cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
                yield return null;
            }
        }

        //下に
        {
            Vector3 pos1 = cont.transform.localPosition;
            // Starts wherever the rise ended and settles 8 units back at constant speed.
            Vector3 pos2 = cont.transform.localPosition + new Vector3(0f, 0f, -8);

            int frameMax = IngameHelper.SecToFxFrame(0.2f);
            for (int i = 0; i <= frameMax; i++) {
                float t = (float)i / frameMax;
                Vector3 curPos = VectorHelper.Lerp(pos1, pos2, t, EasingFuncs.Linear);
                cont.transform.localPosition = curPos;
                yield return null;
            }
        }

        //アイテム演出
        {
            Vector3 scale1 = baseScale * new Vector3(1, 1, 1);
            // Pulses from 1.5 to 1.8 (1.5 × 1.2) before the final shrink.
            Vector3 scale2 = baseScale * new Vector3(1.2f, 1.2f, 1.2f);

            int frameMax = IngameHelper.SecToFxFrame(0.2f);
            for (int i = 0; i <= frameMax; i++) {
                float t = (float)i / frameMax;
                cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
                yield return null;
            }
        }
        //アイテム演出2
        {
            Vector3 scale1 = baseScale * new Vector3(1.2f, 1.2f, 1.2f);
            // Shrinks from 1.8 to zero, so the item has vanished by the time the wrapper is
            // destroyed.
            Vector3 scale2 = baseScale * new Vector3(0f, 0f, 0f);

            int frameMax = IngameHelper.SecToFxFrame(0.2f);
            for (int i = 0; i <= frameMax; i++) {
                float t = (float)i / frameMax;
                cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
                yield return null;
            }
        }

		// onEnd, which defaults to null, is passed to Util.Invoke rather than called directly; the
		// collect sound and Destroy follow it.
		Util.Invoke(onEnd);

		SoundManager.Instance.PlayOneShot(SFXName.Ingame_GoldGet);

		GameObject.Destroy(cont.gameObject);
        yield break;
    }

//-------------------------------------------let's spilt line----------------------------------------------------
    //ドロップユニットの出現
    public static IEnumerator Routine_Effect_DropedUnit(IngameEffectContainer cont, Func<Vector3> getDstPos, Action onArrived, float delaySec = 0f) {
        // The effect stays hidden during the delay and is shown together with the pop sound.
        cont.effect.SetActive(false);
        // Yields the delay as a frame count from SecToFxFrame instead of one null per frame; the
        // wait this produces depends on what runs the enumerator.
        yield return IngameHelper.SecToFxFrame(delaySec);
		SoundManager.Instance.PlayOneShot(SFXName.Ingame_PopRing);
		cont.effect.SetActive(true);
        //上に
        {
            Vector3 startPos = cont.transform.position;
            // Random burst offset with x in [-16, 16] and y in [48, 56]; for example, (10, 50)
            // lifts the unit 50 and shifts it 10 right over 0.75 s.
            Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(-16f, 16f), UnityEngine.Random.Range(48f, 56f), 0);

            int frameMax = IngameHelper.SecToFxFrame(0.75f);
            int i = 0;
            // Because the bound is i <= frameMax, the final step puts the unit exactly on endPos.
            while (i <= frameMax) {
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutSine);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }

        {
            //カーブを描きながら、アイテムを取得
            Vector3 startPos = cont.transform.position;

            int frameMax = IngameHelper.SecToFxFrame(0.5f);
            int i = 0;
            while (i <= frameMax) {
                //ゲットした場所に動かす
                Vector3 endPos = getDstPos();
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseInSine);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }
		SoundManager.Instance.PlayOneShot(SFXName.Ingame_GoldGet);

		//拡大縮小２段階：拡大
		{
            // Pop-and-vanish at the destination: 1 to 1.2, then 1.2 to 0, each over 0.1 s,
            // regardless of the scale it had before.
            Vector3 scale1 = new Vector3(1, 1, 1);
            Vector3 scale2 = new Vector3(1.2f, 1.2f, 1.2f);

            int frameMax = IngameHelper.SecToFxFrame(0.1f);
            for (int i = 0; i <= frameMax; i++) {
                float t = (float)i / frameMax;
                cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
                yield return null;
            }
        }
        //２段階：縮小
        {
            Vector3 scale1 = new Vector3(1.2f, 1.2f, 1.2f);
            Vector3 scale2 = new Vector3(0, 0, 0);

            int frameMax = IngameHelper.SecToFxFrame(0.1f);
            for (int i = 0; i <= frameMax; i++) {
                float t = (float)i / frameMax;
                cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
                yield return null;
            }
        }

        // Unity defers Destroy to the end of the current frame, so onArrived still runs while cont
        // is intact.
        GameObject.Destroy(cont.gameObject);
        onArrived();
        yield break;
    }

//-------------------------------------------let's spilt line----------------------------------------------------
    //コインの出現
    public static IEnumerator Routine_Effect_Coin(IngameEffectContainer cont, float delaySec, Func<Vector3> getEndPosition, Action onEnd) {
        cont.effect.SetActive(false);
        yield return IngameHelper.SecToFxFrame(delaySec);
		SoundManager.Instance.PlayOneShot(SFXName.Ingame_PopRing);
		cont.effect.SetActive(true);
        //バラバラになる
        {
            Vector3 startPos = cont.transform.position;
            // Scatter target with x and y each in [-48, 48]. The wrapper jumps halfway there at
            // once and then glides the rest: an offset of (40, -20) jumps it to +(20, -10) and
            // ends it at +(40, -20).
            Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(-48f, 48f), UnityEngine.Random.Range(-48f, 48f), 0);
            cont.transform.position = Vector3.Lerp(startPos, endPos, 0.5f);
            startPos = cont.transform.position;

            int frameMax = IngameHelper.SecToFxFrame(0.5f);
            int i = 0;
            while (i <= frameMax) {
                //下に
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutSine);
                // Adds a height that starts at 32 and falls to 0 with EaseOutBounce, so the coin
                // drops and bounces onto its path; at i = 0 the example above shows at +(20, 22).
                curPos += VectorHelper.Lerp(Vector3.up * 32, Vector3.zero, (float)i / frameMax, EasingFuncs.EaseOutBounce);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }

        // Pause before collection, also yielded as a frame count.
        yield return IngameHelper.SecToFxFrame(0.25f);
        {
            //カーブを描きながら、アイテムを取得
            Vector3 startPos = cont.transform.position;

            int frameMax = IngameHelper.SecToFxFrame(0.5f);
            int i = 0;
            while (i <= frameMax) {
                //ゲットした場所に動かす
                Vector3 endPos = getEndPosition();
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseInOutSine);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }
		SoundManager.Instance.PlayOneShot(SFXName.Ingame_GoldGet);

		// No shrink phase here: the coin is destroyed right after the collect sound, and then
		// onEnd runs.
		GameObject.Destroy(cont.gameObject);
        onEnd();
        yield break;
    }


//-------------------------------------------let's spilt line----------------------------------------------------
    //コインの出現
    public static IEnumerator Routine_Effect_Coin_For_Boss(IngameEffectContainer cont, float delaySec, Action onEnd) {
        cont.effect.SetActive(false);
        yield return IngameHelper.SecToFxFrame(delaySec);
        SoundManager.Instance.PlayOneShot(SFXName.Ingame_PopRing);
        cont.effect.SetActive(true);
        //バラバラになる
        Vector3 baseContPos = cont.transform.position;
        {
            Vector3 startPos = baseContPos;
            // Launch 600 units up with x drift in [-100, 100]; EaseOutBack overshoots past the top
            // before settling.
            Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(-100f, 100f), 600, 0);

            int frameMax = IngameHelper.SecToFxFrame(0.7f);
            int i = 0;
            while (i <= frameMax) {
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutBack);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }

        yield return IngameHelper.SecToFxFrame(0.1f);
        // Fall direction is -1 unless Bool_100(50) returns true, which flips it to +1.
        float sign = -1.0f;
        if (RandomWrapper.DefaultInstance.Bool_100(50)) {
            sign *= -1.0f;
        }
        {
            // The fall restarts from the spawn point with a new random x shift in [-100, 100]. The
            // 600-unit height offset added below puts the first step back at launch height, but
            // its x generally differs from where the launch ended.
            Vector3 startPos = baseContPos + new Vector3(UnityEngine.Random.Range(-100f, 100f), 0, 0);
            // Landing spot is 100 to 200 units sideways in the sign direction and 0 to 200 below
            // the shifted start, for example (150, -100) when sign is +1.
            Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(100f, 200f) * sign, UnityEngine.Random.Range(-200f, 0f), 0);

            int frameMax = IngameHelper.SecToFxFrame(1.5f);
            int i = 0;
            while (i <= frameMax) {
                //下に
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutSine);
                // The height offset falls from 600 to 0 with EaseOutBounce over 1.5 s, so the coin
                // drops from the top of the launch and bounces as it lands.
                curPos += VectorHelper.Lerp(Vector3.up * 600, Vector3.zero, (float)i / frameMax, EasingFuncs.EaseOutBounce);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }
        // No collect sound and no shrink: the coin disappears on landing.
        GameObject.Destroy(cont.gameObject);
        onEnd();
        yield break;
    }

    //-------------------------------------------let's spilt line----------------------------------------------------
    //経験値の出現
    public static IEnumerator Routine_Effect_Exp(IngameEffectContainer cont, float delaySec, Func<Vector3> getEndPosition, Action onEnd) {
        cont.effect.SetActive(false);
        yield return IngameHelper.SecToFxFrame(delaySec);
		SoundManager.Instance.PlayOneShot(SFXName.Ingame_PopRing);
		cont.effect.SetActive(true);
		//バラバラになる
		{
			// Same scatter, pause and homing sequence as Routine_Effect_Coin; a scale pop follows
			// the collect sound.
			Vector3 startPos = cont.transform.position;
			// Offsets are in [-48, 48] on x and y; the orb jumps halfway, then covers the rest
			// with a 32-unit bounce on top.
			Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(-48f, 48f), UnityEngine.Random.Range(-48f, 48f), 0);
			cont.transform.position = Vector3.Lerp(startPos, endPos, 0.5f);
			startPos = cont.transform.position;

            int frameMax = IngameHelper.SecToFxFrame(0.5f);
			int i = 0;
			while (i <= frameMax) {
				//下に
				Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutSine);
				curPos += VectorHelper.Lerp(Vector3.up * 32, Vector3.zero, (float)i / frameMax, EasingFuncs.EaseOutBounce);
				cont.transform.position = curPos;
				yield return null;
				i++;
			}
		}

		yield return IngameHelper.SecToFxFrame(0.25f);
		{
			//カーブを描きながら、アイテムを取得
			Vector3 startPos = cont.transform.position;

            int frameMax = IngameHelper.SecToFxFrame(0.5f);
			int i = 0;
			while (i <= frameMax) {
				//ゲットした場所に動かす
				Vector3 endPos = getEndPosition();
				Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseInOutSine);
				cont.transform.position = curPos;
				yield return null;
				i++;
			}
		}
		SoundManager.Instance.PlayOneShot(SFXName.Ingame_GoldGet);

		//拡大縮小２段階：拡大
		{
			// After arrival the scale pops from 1 to 1.2 and then to 0, each over 0.1 s.
			Vector3 scale1 = new Vector3(1, 1, 1);
			Vector3 scale2 = new Vector3(1.2f, 1.2f, 1.2f);

			int frameMax = IngameHelper.SecToFxFrame(0.1f);
			for (int i = 0; i <= frameMax; i++) {
				float t = (float)i / frameMax;
				cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
				yield return null;
			}
		}
		//２段階：縮小
		{
			Vector3 scale1 = new Vector3(1.2f, 1.2f, 1.2f);
			Vector3 scale2 = new Vector3(0, 0, 0);

			int frameMax = IngameHelper.SecToFxFrame(0.1f);
			for (int i = 0; i <= frameMax; i++) {
				float t = (float)i / frameMax;
				cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
				yield return null;
			}
		}

		GameObject.Destroy(cont.gameObject);
        onEnd();
        yield break;
    }

//-------------------------------------------let's spilt line----------------------------------------------------
    //経験値の出現
    public static IEnumerator Routine_Effect_Exp_For_Boss(IngameEffectContainer cont, float delaySec, Action onEnd) {
        cont.effect.SetActive(false);
        yield return IngameHelper.SecToFxFrame(delaySec);
        SoundManager.Instance.PlayOneShot(SFXName.Ingame_PopRing);
        cont.effect.SetActive(true);
        //バラバラになる
        Vector3 baseContPos = cont.transform.position;
        {
            Vector3 startPos = baseContPos;
            // Launch and fall match Routine_Effect_Coin_For_Boss; only the final shrink is added.
            Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(-100f, 100f), 600, 0);

            int frameMax = IngameHelper.SecToFxFrame(0.7f);
            int i = 0;
            while (i <= frameMax) {
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutBack);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
        }

        yield return IngameHelper.SecToFxFrame(0.1f);
        float sign = -1.0f;
        if (RandomWrapper.DefaultInstance.Bool_100(50)) {
            sign *= -1.0f;
        }
        {
            Vector3 startPos = baseContPos + new Vector3(UnityEngine.Random.Range(-100f, 100f), 0, 0);
            Vector3 endPos = startPos + new Vector3(UnityEngine.Random.Range(100f, 200f) * sign, UnityEngine.Random.Range(-200f, 0f), 0);

            int frameMax = IngameHelper.SecToFxFrame(1.5f);
            int i = 0;
            while (i <= frameMax) {
                //下に
                Vector3 curPos = VectorHelper.Lerp(startPos, endPos, (float)i / frameMax, EasingFuncs.EaseOutSine);
                curPos += VectorHelper.Lerp(Vector3.up * 600, Vector3.zero, (float)i / frameMax, EasingFuncs.EaseOutBounce);
                cont.transform.position = curPos;
                yield return null;
                i++;
            }
		}
        {
			// Starts at 1.2 rather than the current scale, so the orb pops to 1.2 on the first
			// step and then shrinks to 0 over 0.3 s.
			Vector3 scale1 = new Vector3(1.2f, 1.2f, 1.2f);
			Vector3 scale2 = new Vector3(0, 0, 0);

			int frameMax = IngameHelper.SecToFxFrame(0.3f);
			for (int i = 0; i <= frameMax; i++) {
				float t = (float)i / frameMax;
				cont.transform.localScale = VectorHelper.Lerp(scale1, scale2, t, EasingFuncs.EaseInOutSine);
				yield return null;
			}
		}

		GameObject.Destroy(cont.gameObject);
        onEnd();
        yield break;
    }

    //-------------------------------------------let's spilt line----------------------------------------------------
    //スケルトンを救出した時のエフェクト
    public static IEnumerator Routine_Effect_Rescue(IngameEffectContainer soulCont, float delaySec, Action onEnd) {
        soulCont.effect.SetActive(false);
        yield return IngameHelper.SecToFxFrame(delaySec);
        // The reveal here has no pop sound.
        soulCont.effect.SetActive(true);
        {
            //ふわんと上に
            int frame = IngameHelper.SecToFxFrame(0.2f);
            Vector3 startPos = soulCont.transform.position;
            // Rises 250 units along world forward (Z).
            Vector3 endPos = soulCont.transform.position + Vector3.forward * 250f;
            // The strict < frame bound stops at rate (frame - 1) / frame, so the soul ends just
            // short of endPos; the next phase starts from wherever it stopped.
            for (int frameI = 0; frameI < frame; frameI++) {
                float rate = (float)frameI / frame;
                soulCont.transform.position = VectorHelper.Lerp(startPos, endPos, rate, EasingFuncs.EaseOutSine);
                yield return null;
            }

            //くるんと回りながら上に
            Vector3 basePosition = soulCont.transform.position;
            soulCont.transform.position += Vector3.forward * 40f;
            frame = IngameHelper.SecToFxFrame(0.5f);
            for (int frameI = 0; frameI < frame; frameI++) {
                // 20 degrees per step, so 18 steps make one full turn.
                soulCont.transform.RotateAround(basePosition, Vector3.up, 20f);
                yield return null;
            }

            //img消えて登る、話は終
            ParticleSystem[] pses = soulCont.gameObject.GetComponentsInChildren<ParticleSystem>();
            // Guard so that emission is switched off only once, on the first step past the halfway
            // rate.
            bool isErase = false;
            frame = IngameHelper.SecToFxFrame(0.2f);
            startPos = soulCont.transform.position;
            endPos = soulCont.transform.position + Vector3.forward * 300f;
            for (int frameI = 0; frameI < frame; frameI++) {
                float rate = (float)frameI / frame;
                soulCont.transform.position = VectorHelper.Lerp(startPos, endPos, rate, EasingFuncs.EaseOutSine);
                if (rate > 0.5f && !isErase) {
                    foreach (ParticleSystem ps in pses) {
                        // Stops new particles only; existing ones keep playing during the rest of
                        // the rise and the 0.2 s wait before Destroy.
                        ps.enableEmission = false;
                    }
                    isErase = true;
                }
                yield return null;
            }
            yield return IngameHelper.SecToFxFrame(0.2f);
            GameObject.Destroy(soulCont.gameObject);
        }

        onEnd();
        yield break;
    }

//-------------------------------------------let's spilt line----------------------------------------------------
//基本メソッド
    void Awake() {
        coroutineUpdater = new SingleCoroutineUpdater();
    }

    //エフェクトCONTをエフェクトに親子づけ
    public void SetEffect(GameObject _effect) {
        // The wrapper takes the effect's old parent, and assigning Transform.parent keeps its
        // world position. The effect then becomes its child, so moving or scaling the wrapper
        // carries the effect along.
        effect = _effect;
        this.transform.parent = _effect.transform.parent;
        _effect.transform.parent = this.transform;
        // The effect snaps to the wrapper's position, not the other way round.
        _effect.transform.localPosition = Vector3.zero;

    }

    void FixedUpdate() {
        // Advances the updater once per physics step rather than once per rendered frame.
        coroutineUpdater.UpdateCoroutine();
    }
}
