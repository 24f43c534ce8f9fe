using UnityEngine;

public class TitleTextController : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
