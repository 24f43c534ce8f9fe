/*
 * Draws an outline behind a text mesh by placing eight shadow copies of the text around it. Awake
 * builds the copies and UpdateShadow sizes and places them. After that, the Text, Size and Color
 * properties write through to the main text and every copy so they stay matched. A
 * TextMeshController is required on the same object.
 */
using UnityEngine;

[RequireComponent (typeof(TextMeshController))]
public class OutlineTextController : MonoBehaviour {
			/// <summary>
			/// Offset scale: the shadow distance is the text size times this value, and the first
			/// shadow sits this far along z.
			/// </summary>
			const float diffRatio = 0.1f;

			GameObject shadowTextObj;
			TextMeshController textMesh;
			TextMeshController shadowTextMesh;
			TextMeshController[] shadowTextMeshes;

			public string Text {
						get {
									return textMesh.Text;
						}
						set {
									// The null checks let the setter run before Awake has created
									// the copies.
									if (textMesh != null) {
												textMesh.Text = value;
									}
									if (shadowTextMeshes != null) {
												for (int i=0; i<shadowTextMeshes.Length; i++) {
															TextMeshController shadowTextMesh = shadowTextMeshes[i];
															if (shadowTextMesh != null) {
																		shadowTextMesh.Text = value;
															}
												}
									}
						}
			}

			public float Size {
						get {
									return textMesh.Size;
						}
						set {
									if (textMesh != null) {
												textMesh.Size = value;
									}
									if (shadowTextMeshes != null) {
												for (int i=0; i<shadowTextMeshes.Length; i++) {
															TextMeshController shadowTextMesh = shadowTextMeshes[i];
															if (shadowTextMesh != null) {
																		shadowTextMesh.Size = value;
															}
												}
									}
						}
			}
		
			void Awake () {
						textMesh = GameObjectHelper.GetComponent<TextMeshController>(this.gameObject);

						// Only when no shadow object exists yet is a new one made by the factory
						// and given the text's sorting layer, order, layer and TextMesh settings,
						// so that it renders the same way.
						if (shadowTextObj == null) {
									shadowTextObj = UIFactory.CreateShadowText();
									shadowTextObj.transform.parent = this.transform;

									GameObjectHelper.SetSortingLayerRecursively(shadowTextObj, textMesh.SortingLayer);
									GameObjectHelper.SetSortingOrderRecursively(shadowTextObj, textMesh.SortingOrder);
									GameObjectHelper.SetLayerRecursively(shadowTextObj, this.textMesh.gameObject.layer);

									// The z offset of 0.1 keeps the shadow at a separate depth
									// from the main text.
									shadowTextObj.transform.localPosition = new Vector3(0f, 0f, diffRatio);
									shadowTextMesh = GameObjectHelper.GetComponent<TextMeshController>(shadowTextObj);

									TextMesh refTextMesh = GameObjectHelper.GetComponent<TextMesh>(this.gameObject);
									TextMesh shadowRefTextMesh = GameObjectHelper.GetComponent<TextMesh>(shadowTextObj);
									GameObjectHelper.CopyComponent<TextMesh>(shadowRefTextMesh, refTextMesh);
									shadowRefTextMesh.fontSize = refTextMesh.fontSize;
									shadowRefTextMesh.fontStyle = refTextMesh.fontStyle;
									shadowRefTextMesh.offsetZ = refTextMesh.offsetZ;
									shadowRefTextMesh.alignment = refTextMesh.alignment;
									shadowRefTextMesh.anchor = refTextMesh.anchor;
									shadowRefTextMesh.characterSize = refTextMesh.characterSize;
									shadowRefTextMesh.lineSpacing = refTextMesh.lineSpacing;
									shadowRefTextMesh.tabSize = refTextMesh.tabSize;
									shadowRefTextMesh.richText = refTextMesh.richText;
						} else {
									shadowTextMesh = GameObjectHelper.GetComponent<TextMeshController>(shadowTextObj);
						}

						// Slot 0 is the shadow object itself. Slots 1 to 7 are clones under the
						// same parent, each 0.005 further along negative z; slot 3, for example,
						// sits 0.015 below slot 0, so no two copies share a depth.
						shadowTextMeshes = new TextMeshController[8];
						for (int i=0; i<shadowTextMeshes.Length; i++) {
									if (i == 0) {
												shadowTextMeshes[i] = shadowTextMesh;
									} else {
												var clone = GameObjectHelper.Instantiate<TextMeshController>(shadowTextMeshes[0]);

												clone.transform.parent = this.shadowTextMesh.transform.parent;
												clone.transform.localPosition = shadowTextMesh.transform.localPosition + new Vector3(0f, 0f, -0.005f*i);
												shadowTextMeshes[i] = clone;
									}
						}

						UpdateShadow();
			}

			void UpdateShadow() {
						// Copies the main text's controller settings onto every copy, then gives
						// slot 0 the shadow color.
						GameObjectHelper.CopyComponent<TextMeshController>(shadowTextMesh, textMesh);
						for (int i=0; i<shadowTextMeshes.Length; i++) {
									var clone = shadowTextMeshes[i];
									GameObjectHelper.CopyComponent<TextMeshController>(clone, textMesh);
						}
			
						shadowTextMesh.Size = textMesh.Size;
						shadowTextMesh.Color = Constants.Colors.ShadowColor;
						shadowTextMesh.Text = textMesh.Text;

						// The eight copies ring the text counterclockwise from lower left at
						// radius Size times 0.1. With Size 20, slot 0 goes to (-2, -2), slot 3 to
						// (2, 0) and slot 4 to (1.4, 1.4).
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[0].transform, new Vector2(-1f, -1f) * textMesh.Size * diffRatio); 
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[1].transform, new Vector2(0f, -1f) * textMesh.Size * diffRatio);
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[2].transform, new Vector2(0.7f, -0.7f) * textMesh.Size * diffRatio);
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[3].transform, new Vector2(1f, 0f) * textMesh.Size * diffRatio);
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[4].transform, new Vector2(0.7f, 0.7f) * textMesh.Size * diffRatio);
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[5].transform, new Vector2(0f, 1f) * textMesh.Size * diffRatio);
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[6].transform, new Vector2(-0.7f, 0.7f) * textMesh.Size * diffRatio);
						TransformHelper.SetLocalPositionXY(shadowTextMeshes[7].transform, new Vector2(-1f, 0f) * textMesh.Size * diffRatio);
			}

			public Color Color {
						get {
									return textMesh.Color;
						}
						set {
									textMesh.Color = value;
									if (shadowTextMeshes != null) {
												// The shadow tint follows the new color, combined
												// through ColorHelper.Mul with the shadow color.
												Color shadowColor = ColorHelper.Mul(value, Constants.Colors.ShadowColor);
												shadowTextMesh.Color = shadowColor;
												for (int i=0; i<shadowTextMeshes.Length; i++) {
															TextMeshController shadowTextMesh = shadowTextMeshes[i];
															if (shadowTextMesh != null) {
																		shadowTextMesh.Color = shadowColor;
																		// Copies render only while the shadow alpha is at
																		// least 0.9, so fading text drops its outline once
																		// alpha falls below that.
																		shadowTextMesh.gameObject.GetComponent<Renderer>().enabled = 0.9f <= shadowColor.a;
															}
												}
									}
						}
			}
}
