/*
 * Home banner entry from the server: id, link and parameter.
 */
using UnityEngine;

namespace HomeOperation{
	public class HomeBannerModel {
		public int		bannerId;
		public string	bannerLink;
		public int		bannerParam;
		
		public HomeBannerModel()
		{
		}
	}
}
