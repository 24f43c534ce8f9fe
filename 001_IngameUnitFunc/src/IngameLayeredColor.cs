/*
 * Holds a fixed number of color layers in which layer 0 is the base and the active color comes
 * from the highest-index enabled layer. SetEnable recomputes that index after every change.
 * SetColor only stores a color, because it never changes which layer is active.
 */
using System;
using UnityEngine;

/// <summary>
/// レイヤーで色状態を制御できるクラス。
/// 各レイヤーは重ね合わせで計算される。
/// </summary>
public class IngameLayeredColor
{
	// variables

	private readonly Layer[]
		layers;

	private int
		curLayerIndex;

	public IngameLayeredColor(int count)
	{
		// At least one layer is required so that layer 0 always exists as the fallback.
		if(count <= 0)
		{
			throw new ArgumentOutOfRangeException("count: " + count);
		}

		layers = new Layer[count];

		for(int i = 0; i < layers.Length; i++)
		{
			var layer = new Layer(i);

			layer.isEnable = (i == 0);
			layer.color = Color.white;

			layers[i] = layer;
		}
	}

	private void RefleshLayerIndex()
	{
		curLayerIndex = 0;

		// Scans from the top down. For example, with three layers where only layer 1 is enabled,
		// the result is 1; with none enabled, it is 0 even if layer 0 is disabled.
		for(int i = layers.Length - 1; 0 <= i; i--)
		{
			var layer = layers[i];

			if(layer.isEnable || i == 0)
			{
				curLayerIndex = i;
				break;
			}
		}
	}

	// getters

	public Color32 ActiveColor
	{
		get { return GetColor(curLayerIndex); }
	}

	public Color32 BaseColor
	{
		get { return GetColor(0); }
	}

	public Color32 GetColor(int layerIndex)
	{
		return GetLayer(layerIndex).color;
	}

	public bool IsEnable(int layerIndex)
	{
		return GetLayer(layerIndex).isEnable;
	}

	// setters

	public void SetEnable(int layerIndex, bool isEnable = true)
	{
		GetLayer(layerIndex).isEnable = isEnable;

		RefleshLayerIndex();
	}

	public void SetColor(int layerIndex, Color32 color)
	{
		GetLayer(layerIndex).color = color;
	}

	// internal operations

	private Layer BaseLayer
	{
		get { return GetLayer(0); }
	}

	/// <summary>
	/// Indices are not range-checked here; an out-of-range index throws from the array access.
	/// </summary>
	private Layer GetLayer(int layerIndex)
	{
		return layers[layerIndex];
	}

	// Classes

	private class Layer
	{
		public readonly int
			index;

		public bool
			isEnable;

		public Color32
			color;

		public Layer(int _index)
		{
			index = _index;
		}
	}
}
