/*
 * Runs a swipeable carousel of banner children in which only the current child is active.
 * BannerInit picks the first visible child, once. Update drags that child with the swipe handle
 * and, past ±250, starts a slide to the neighbouring child. The banners list and the child order
 * must line up, because the index nowBanner serves both.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaBannerListController : MonoBehaviour
{
	[SerializeField]
	bool init = false;

	[SerializeField]
	GameObject Swipe;

	/// <summary>
	/// Index of the child that slid out; Complete deactivates it.
	/// </summary>
	int beforeBanner;
	int nowBanner;

	public List<GachaBannerController> banners;

	/// <summary>
	/// The init flag makes later calls no-ops. With no children, init stays false, so a later call
	/// can still succeed.
	/// </summary>
	public void BannerInit(int firstGachaParamId = 0)
	{
		if( init )
		{
			return;
		}

		if(transform.childCount > 0)
		{
			for( int i=0; i<transform.childCount; i++ )
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}

			int firstBannerNum = 0;
			if( firstGachaParamId != 0 )
			{
				// An id not found in banners falls back to the first child.
				firstBannerNum = banners.FindIndex( (model) => model.gachaParam.id == firstGachaParamId );
				if( firstBannerNum == -1 )
				{
					firstBannerNum = 0;
				}
			}

			transform.GetChild(firstBannerNum).gameObject.SetActive(true);

			nowBanner = firstBannerNum;


			init = true;
		}
	}

	public GachaBannerController GetNowBanner()
	{
		return banners[nowBanner];
	}

	public int GetNowBannerId()
	{
		return GetNowBanner().gachaParam.id;
	}


	void Awake()
	{

		Swipe.GetComponent<tk2dUIDragItem>().uiItem.OnReleaseUIItem += Released;

		banners = new List<GachaBannerController>();


	}
	

	// Update is called once per frame
	void Update ()
	{
		// スワイプ
		if(Swipe.activeSelf && init)
		{
			// The current banner follows the horizontal offset of the swipe handle.
			transform.GetChild(nowBanner).localPosition = new Vector3(Swipe.transform.localPosition.x,0,0);

			if( Swipe.transform.localPosition.x > 250f)
			{
				NextBanner();
			}

			if( Swipe.transform.localPosition.x < -250f)
			{
				BackBanner();
			}
		}
	}

	void Released(tk2dUIItem clickedUIItem)
	{
		Swipe.transform.localPosition = new Vector3(0,80f,0);	
	}

	void NextBanner()
	{
		Swipe.GetComponent<tk2dUIDragItem>().ButtonRelease();
		Swipe.transform.localPosition = new Vector3(0,80f,0);




		// With a single banner the swipe is only reset and no transition runs.
		if( transform.childCount <= 1)
		{
			return;
		}

		Swipe.SetActive(false);
		
		// Only the outgoing tween names Complete, which re-enables swiping and hides the old child
		// after the 0.3 s slide.
		iTween.MoveTo(transform.GetChild(nowBanner).gameObject,
		              iTween.Hash("position",new Vector3(640f,0,transform.GetChild(nowBanner).position.z),"time",0.3f,"oncomplete","Complete","oncompletetarget",gameObject,"easeType","linear"));


		beforeBanner = nowBanner;
		
		// Wraps backwards: with 3 children, index 0 becomes 2. The incoming child starts at x =
		// -640 and slides to 0.
		nowBanner = nowBanner - 1 >= 0 ? nowBanner - 1 : transform.childCount - 1;
		
		transform.GetChild(nowBanner).gameObject.SetActive(true);
		transform.GetChild(nowBanner).localPosition = new Vector3(-640f,0,0);
		iTween.MoveTo(transform.GetChild(nowBanner).gameObject,
		              iTween.Hash("position",new Vector3(0,0,transform.GetChild(nowBanner).position.z),"time",0.3f,"easeType","linear"));


	}
	void BackBanner()
	{
		Swipe.GetComponent<tk2dUIDragItem>().ButtonRelease();
		Swipe.transform.localPosition = new Vector3(0,80f,0);


		if( transform.childCount <= 1)
		{
			return;
		}

		Swipe.SetActive(false);
		
		iTween.MoveTo(transform.GetChild(nowBanner).gameObject,
		              iTween.Hash("position",new Vector3(-640f,0,transform.GetChild(nowBanner).position.z),"time",0.3f,"oncomplete","Complete","oncompletetarget",gameObject,"easeType","linear"));


		beforeBanner = nowBanner;

		// Wraps forwards: with 3 children, index 2 becomes 0. The incoming child enters from x =
		// 640.
		nowBanner = nowBanner + 1 < transform.childCount ? nowBanner + 1 : 0;
		
		transform.GetChild(nowBanner).gameObject.SetActive(true);
		transform.GetChild(nowBanner).localPosition = new Vector3(640f,0,0);
		iTween.MoveTo(transform.GetChild(nowBanner).gameObject,
		              iTween.Hash("position",new Vector3(0,0,transform.GetChild(nowBanner).position.z),"time",0.3f,"easeType","linear"));



	}

	void Complete()
	{
		Swipe.SetActive(true);
		transform.GetChild(beforeBanner).gameObject.SetActive(false);

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK ();
	}
}
