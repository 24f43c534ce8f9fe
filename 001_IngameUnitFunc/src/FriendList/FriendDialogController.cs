/*
 * A friend-list message dialog whose set code chooses the title text and extra button decoration.
 * Set 0 hides the title, 1 to 7 map to text ids written to both the title and its shadow, and any
 * other value leaves the title empty. With only whenNo, the callback goes into slot 1 and the
 * single-button object is shown. With whenYes as well, No goes into slot 0 and Yes into slot 1,
 * and the two-button object is shown.
 */
using UnityEngine;
using System;
namespace FriendList
{
    public class FriendDialogController : DialogController
    {
        [SerializeField]
        private GameObject titleObj;
        [SerializeField]
        private GameObject shadowObj;
        private TextMesh titleLabel;
        private TextMesh shadowLabel;

        [SerializeField]
        private GameObject explainObj;
        private TextMesh explainLabel;

        [SerializeField]
        private GameObject[] button1;
        [SerializeField]
        private GameObject[] button2;
        private Action[] whenButton;

        /// <summary>
        /// whenButton has exactly two slots: TriggerButton1 reads slot 0 and TriggerButton2 reads
        /// slot 1.
        /// </summary>
        private void Awake()
        {
            titleLabel = GameObjectHelper.GetComponent<TextMesh>(titleObj);
            shadowLabel = GameObjectHelper.GetComponent<TextMesh>(shadowObj);
            explainLabel = GameObjectHelper.GetComponent<TextMesh>(explainObj);

            whenButton = new Action[2];

        }

        public void Setup(int set, string explain, Action whenNo, Action whenYes = null)
        {
            if (set == 0)
            {
                titleObj.SetActive(false);

            }
            else
            {
                // Example: an unlisted set such as 8 keeps the empty string, so the title shows
                // blank.
                string title = string.Empty;
                switch (set)
                {
                    case 1:
                    case 2:
                        title = TextHelper.Get(20002);
                        break;
                    case 3:
                        title = TextHelper.Get(20003);
                        break;
                    case 4:
                        title = TextHelper.Get(20004);
                        break;
                    case 5:
                        title = TextHelper.Get(20006);
                        break;
                    case 6:
                        title = TextHelper.Get(20008);
                        break;
                    case 7:
                        title = TextHelper.Get(20005);
                        break;
                }

                titleLabel.text = shadowLabel.text = title;
            }
            explainLabel.text = explain;

            // In the single-button case slot 0 is not written, so it keeps any value from an
            // earlier call.
            if (whenYes == null)
            {
                whenButton[1] = whenNo;
                button1[0].SetActive(true);
            }
            else
            {
                whenButton[0] = whenNo;
                whenButton[1] = whenYes;
                button1[1].SetActive(true);
                // Example: set 1 enables button2[1], set 2 enables button2[2] and set 4 enables
                // button2[0]; sets 3, 5, 6 and 7 enable none.
                switch (set)
                {
                    case 1:
                        button2[1].SetActive(true);
                        break;
                    case 2:
                        button2[2].SetActive(true);
                        break;
                    case 4:
                        button2[0].SetActive(true);
                        break;

                }
            }
        }

        void TriggerButton1()
        {
            DialogManager.Instance.Hide(whenButton[0]);
        }

        void TriggerButton2()
        {
            DialogManager.Instance.Hide(whenButton[1]);
        }
    }
}
