/*
 * Draws a horizontal gauge as a 0 to 1 fill and animates it through several full passes toward a
 * target. Awake picks once how a value becomes width, so SetValue and the Progress coroutine share
 * one setter. StartProgress stores the target, pass count, speed and callbacks that Progress reads
 * each frame, and Abort stops it while still firing the end callback.
 */
using UnityEngine;
using System.Collections;

public class MenuGaugeController : MonoBehaviour {
			public GameObject gaugeObj;
			tk2dTiledSprite tiledGauge;
			tk2dSlicedSprite slicedGauge;

			bool abort;
			float targetValue;
			int loopCount;
			float speed;

			System.Action<float> onUpdate;
			System.Action whenMax;
			System.Action whenEnd;
			float val = 1f;
			public float Value {
						get {
									return val;
						}
			}

			System.Action<float> setValue;

			void Awake() {
						// Widths scale from the size captured here, so 1 is the original width; an
						// original width of 200 at 0.25 draws 50. Objects with neither sprite type
						// are scaled on x instead.
						if ((tiledGauge = gaugeObj.GetComponent<tk2dTiledSprite>()) != null) {
									float original_dim_x = tiledGauge.dimensions.x;
									setValue = delegate(float val) {
												Vector2 dimensions = tiledGauge.dimensions;
												dimensions.x = val * original_dim_x;
												tiledGauge.dimensions = dimensions;
									};
						} else if ((slicedGauge = gaugeObj.GetComponent<tk2dSlicedSprite>()) != null) {
									float original_dim_x = slicedGauge.dimensions.x;
									setValue = delegate(float val) {
												Vector2 dimensions = slicedGauge.dimensions;
												dimensions.x = val * original_dim_x;
												slicedGauge.dimensions = dimensions;
									};
						} else {
									setValue = delegate(float val) {
												gaugeObj.transform.localScale = new Vector3(val, 1f, 1f);
									};
						}
			}

			public void SetValue(float _val) {
						val = _val;
						setValue(val);
			}

			public void SetValue(int current, int max) {
						// max must be nonzero, since float division gives Infinity or NaN rather
						// than throwing.
						SetValue((float)current / (float)max);
			}

			public void StartProgress(float _targetValue, int loop, float _speed,
			                          System.Action<float> _onUpdate,
			                          System.Action _whenMax, System.Action _whenEnd) {
						targetValue = _targetValue;
						loopCount = loop;
						speed = _speed;
						onUpdate = _onUpdate;
						whenMax = _whenMax;
						whenEnd = _whenEnd;
						
						StartCoroutine("Progress");
			}

			IEnumerator Progress() {
						// Example: target 0.5 with one loop makes val rise to 1, fire whenMax,
						// restart at 0, then rise and stop at 0.5. If val already meets the target
						// and no loops remain, only whenEnd runs.
						while (0 < loopCount || val < targetValue) {
									if (onUpdate != null) {
												onUpdate(val);
									}
									
									yield return null;
									
									val += Time.deltaTime * speed;
									
									if (0 < loopCount) {
												if (1f <= val) {
															SetValue(1f);
															if (whenMax != null) {
																		whenMax();
															}
															yield return null;
														
															loopCount --;
															val = 0;
												}
									} else {
												if (targetValue <= val) {
															val = targetValue;
															if (1f <= val && whenMax != null) {
																		whenMax();
															}
															yield return null;
												}
									}
									SetValue(val);
						}

						if (whenEnd != null) {
									// whenEnd is cleared before it runs, so it fires once even if
									// Abort is called later.
									System.Action tmp = whenEnd;
									whenEnd = null;
									tmp();
						}
			}

			public void Abort() {
						StopCoroutine("Progress");
						if (whenEnd != null) {
									System.Action tmp = whenEnd;
									whenEnd = null;
									tmp();
						}
			}

			public void Flash(float _speed = 100f) {
						speed = _speed;
			}
			public void SetSpeed(float _speed) {
						speed = _speed;
			}
}
