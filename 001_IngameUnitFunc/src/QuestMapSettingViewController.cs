/*
 * Declares an empty menu view that adds nothing to MenuViewController.
 */
using UnityEngine;

public class QuestMapSettingViewController : MenuViewController {

}
