/*
 * Event banner entry from the server: id, link and parameter.
 */
using UnityEngine;

namespace HomeOperation{
	public class EventBannerModel {
		public int		bannerId;
		public string	bannerLink;
		public int		bannerParam;
		
		public EventBannerModel()
		{
		}
	}
}
