/*
 * Holds serialized references for a search input field, a search button and a waiting indicator;
 * it defines no methods.
 */
using UnityEngine;

public class QuestSearchMapViewController : MenuViewController
{
    [SerializeField]
    private GameObject inputObj;
    private tk2dUITextInput inputScript;

    [SerializeField]
    private GameObject SearchButton;

    [SerializeField]
    private GameObject SearchWait;
    private TextMesh SearchWaitText;
}
