/*
 * Shows one purchase history row: Awake caches the date and gem labels, then Setup writes the
 * purchase time and the gem count, formatted through text entry 21000.
 */
using UnityEngine;

public class PurchaseLogItemController : MonoBehaviour {
			[SerializeField] GameObject dateLabelObj;
			TextMeshController dateLabel;
			[SerializeField] GameObject gemLabelObj;
			TextMeshController gemLabel;

			void Awake () {
						dateLabel = GameObjectHelper.GetComponent<TextMeshController>(dateLabelObj);
						gemLabel = GameObjectHelper.GetComponent<TextMeshController>(gemLabelObj);
			}

			public void Setup(PurchaseLogModel model) {
						dateLabel.Text = DateTimeFormatHelper.ToYMDHMS(model.date);
						gemLabel.Text = string.Format(TextHelper.Get(21000), model.gem);
			}
}
