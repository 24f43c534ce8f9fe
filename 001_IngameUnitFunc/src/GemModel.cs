/*
 * Game-side gem pack: a copy of a GemMasterModel plus the platform store object it matches. The
 * price and validity members all read from platformObj.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class GemModel : GemMasterModel
{
	public object platformObj;

	public GemModel()
	{
	}

	public GemModel(GemMasterModel model)
	{
		// Copies the fields declared on GemMasterModel from model into this instance; platformObj
		// stays null until it is set.
		ObjectHelper.ShallowCopyFields<GemMasterModel>(this, model);
	}

    public int Count
    {
        get
        {
            // Base plus bonus; for example, count 100 and countBonus 20 gives 120.
            return this.count + this.countBonus;
        }
    }

	public string PriceName
	{
		get
		{
			// Reads through androidModel, so it needs platformObj to be a GoogleSkuInfo.
			return androidModel.price;
		}
	}

	public int PriceInt
	{
		get
		{
			// Removes every non-digit, so "$4.99" becomes "499" and gives 499. A price with no
			// digits falls back to 0.
			var integerPricePart = Regex.Replace(PriceName, @"\D", string.Empty);
			return StringHelper.GetIntOr(integerPricePart, 0);
		}
	}

	/// <summary>
	/// A direct cast, so a platformObj of another type throws instead of giving null.
	/// </summary>
	GoogleSkuInfo androidModel { get { return (GoogleSkuInfo)platformObj; } }

	
	public bool IsValid
	{
		get
		{
			return platformObj != null;
		}
	}
}
