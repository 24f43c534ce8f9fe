// Stand-in for 2D Toolkit's tk2dTileMap and its runtime types (namespace tk2dRuntime.TileMap: Layer,
// SpriteChannel, SpriteChunk): a grid of tile ids per layer, kept in memory. SetTile marks the layer
// dirty, Build clears the dirty flags. Nothing is drawn.
using UnityEngine;
using tk2dRuntime.TileMap;

namespace tk2dRuntime.TileMap
{
	public class SpriteChunk
	{
		public bool Dirty;
	}

	public class SpriteChannel
	{
		public SpriteChunk[] chunks = new SpriteChunk[] { new SpriteChunk() };
	}

	public class Layer
	{
		public SpriteChannel spriteChannel = new SpriteChannel();
		internal int[] tiles = new int[0];
		internal int width, height;
		internal object owner;

		internal Layer CopyFor(object newOwner)
		{
			var copy = new Layer { tiles = (int[])tiles.Clone(), width = width, height = height, owner = newOwner };
			copy.spriteChannel.chunks = new SpriteChunk[spriteChannel.chunks.Length];
			for (int i = 0; i < copy.spriteChannel.chunks.Length; ++i)
				copy.spriteChannel.chunks[i] = new SpriteChunk { Dirty = spriteChannel.chunks[i].Dirty };
			return copy;
		}

		internal void Resize(int w, int h)
		{
			if (w == width && h == height) return;
			var old = tiles;
			int oldW = width, oldH = height;
			tiles = new int[w * h];
			for (int i = 0; i < tiles.Length; ++i) tiles[i] = -1;
			for (int y = 0; y < Mathf.Min(h, oldH); ++y)
				for (int x = 0; x < Mathf.Min(w, oldW); ++x)
					tiles[y * w + x] = old[y * oldW + x];
			width = w;
			height = h;
		}
	}
}

public class tk2dTileMap : MonoBehaviour
{
	public int width = 128;
	public int height = 128;
	Layer[] layers = new Layer[0];

	/// The layers; a copy of this map (Instantiate) gets layers of its own on first use.
	public Layer[] Layers
	{
		get
		{
			if (layers.Length == 0) layers = new Layer[] { new Layer { owner = this } };
			for (int i = 0; i < layers.Length; ++i)
				if (layers[i].owner != this) layers[i] = layers[i].CopyFor(this);
			return layers;
		}
	}

	/// The sprite collection the tiles are drawn from.
	public tk2dSpriteCollectionData Editor__SpriteCollection;

	Layer GetLayer(int layer, bool create)
	{
		if (layer < 0) return null;
		var current = Layers;
		if (layer >= current.Length)
		{
			if (!create) return null;
			var grown = new Layer[layer + 1];
			for (int i = 0; i < grown.Length; ++i) grown[i] = i < current.Length ? current[i] : new Layer { owner = this };
			layers = grown;
			current = grown;
		}
		var l = current[layer];
		l.Resize(width, height);
		return l;
	}

	/// The tile id at (x, y) on a layer; -1 for no tile or outside the map.
	public int GetTile(int x, int y, int layer)
	{
		var l = GetLayer(layer, false);
		if (l == null || x < 0 || y < 0 || x >= width || y >= height) return -1;
		return l.tiles[y * width + x];
	}

	public void SetTile(int x, int y, int layer, int tile)
	{
		if (x < 0 || y < 0 || x >= width || y >= height) return;
		var l = GetLayer(layer, true);
		if (l == null) return;
		l.tiles[y * width + x] = tile;
		foreach (var chunk in l.spriteChannel.chunks) chunk.Dirty = true;
	}

	public void Build()
	{
		foreach (var l in Layers)
			foreach (var chunk in l.spriteChannel.chunks) chunk.Dirty = false;
	}
}
