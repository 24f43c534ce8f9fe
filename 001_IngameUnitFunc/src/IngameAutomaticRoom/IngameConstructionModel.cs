/*
 * Defines the pieces a room can place and the abstract Block base that room layouts derive from.
 * ExtraPiece is built only through its factories, which stamp a piece type and id. A Block stores
 * its cell position and sizes and exposes virtual geometry and image hooks. It also keeps per-side
 * doorway coordinates that Block.Link fills in from replaceable selector delegates. The static rnd
 * and ObstacleLevel are shared by all blocks and set by the generator before any block is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IngameAutomaticRoom
{
    public class ExtraPiece
    {
        public Vector2I pos;
        public int pieceTypeId;
        public int pieceId;
        public int lv;

        /// <summary>
        /// The private constructor forces creation through the factories, so every piece gets a
        /// type id.
        /// </summary>
        private ExtraPiece(){}

        /// <summary>
        /// Trap pieces carry type 5, obstacles type 4 and traders type 6.
        /// </summary>
        public static ExtraPiece CreateTrap(Vector2I _pos, int _trapId, int _lv)
        {
            var model = new ExtraPiece();
            model.pos = _pos;
            model.pieceTypeId = 5;
            model.pieceId = _trapId;
            model.lv = _lv;
            return model;
        }

        /// <summary>
        /// Both rock helpers read the static ObstacleLevel at call time, so they take the level the
        /// generator set for the current floor.
        /// </summary>
        public static ExtraPiece CreateUnbrakableRock(Vector2I _pos)
        {
            return CreateObstacle(_pos, 60002, Block.ObstacleLevel);
        }

        public static ExtraPiece CreateBrakableRock(Vector2I _pos)
        {
            return CreateObstacle(_pos, 60001, Block.ObstacleLevel);
        }

        public static ExtraPiece CreateObstacle(Vector2I _pos, int _id, int _lv)
        {
            var model = new ExtraPiece();
            model.pos = _pos;
            model.pieceTypeId = 4;
            model.pieceId = _id;
            model.lv = _lv;
            return model;
        }

        /// <summary>
        /// Trader pieces leave lv at its default of 0.
        /// </summary>
        public static ExtraPiece CreateTrader(Vector2I _pos,int _unitId)
        {
            var model = new ExtraPiece();
            model.pos = _pos;
            model.pieceTypeId = 6;
            model.pieceId = _unitId;
            return model;
        }
    }

    abstract class Block
    {
        public const int ROOM_MIN_SIZE = 5;
        public const int ROOM_MARGIN = 5;

        public static int ObstacleLevel = 1;

        public static RandomWrapper rnd;
        public IngameTileImage tileImage;
        public IngameArrangeImage arrangeImage;
        /// <summary>
        /// outSize is the full cell width in tiles including the margin; roomSize is outSize minus
        /// ROOM_MARGIN.
        /// </summary>
        protected int outSize;
        protected int roomSize;
        public int xPos, yPos;

        /// <summary>
        /// Delegates that choose where a doorway sits along each side; being protected fields,
        /// subclasses can reassign them to move doors off centre.
        /// </summary>
        protected class LinkSelector
        {
            public Func<int> SelectTopX;
            public Func<int> SelectLeftY;
            public Func<int> SelectBottomX;
            public Func<int> SelectRightY;
        }
        /// <summary>
        /// A null side means no doorway there; the target fields hold the neighbour's matching
        /// coordinate, so the left or top block knows where the opposite door lies.
        /// </summary>
        protected class LinkPoints
        {
            public int? topX;
            public int? leftY;
            public int? bottomX;
            public int targetTopX;
            public int? rightY;
            public int targetLeftY;
        }
        protected LinkPoints linkPoints;
        protected LinkSelector linkSelector;

        public int roomId;
        public bool IsExit = false;
        public bool IsRiver = false;
        public bool IsPreset = false;
        public List<ExtraPiece> extraPieces;
        public bool IsStart = false;
        public HashSet<Vector2I> removeList;
        public QuestIngameConcepts.RoomModel concept;

        /// <summary>
        /// Both sizes derive from max_size, so blocks built with the same max_size share one cell
        /// size; e.g. 17 gives outSize 17 and roomSize 12.
        /// </summary>
        protected Block(int id, int x, int y, int size, int max_size)
        {
            outSize = max_size;
            roomSize = max_size - ROOM_MARGIN;
            xPos = x;
            yPos = y;
            linkPoints = new LinkPoints();
            linkSelector = new LinkSelector();
            linkSelector.SelectLeftY = SelectBlockCenterLeftLink;
            linkSelector.SelectTopX = SelectBlockCenterTopLink;
            linkSelector.SelectRightY = SelectBlockCenterRightLink;
            linkSelector.SelectBottomX = SelectBlockCenterBottomLink;
            extraPieces = new List<ExtraPiece>();
            removeList = new HashSet<Vector2I>();
            roomId = id;
        }

        /// <summary>
        /// The cell's rectangle in floor tiles, e.g. outSize 17 at xPos 2 starts at x 34.
        /// </summary>
        public virtual RectI OutSide
        {
            get { return new RectI(outSize * xPos, outSize * yPos, outSize, outSize); }
        }

        public virtual RectI InSide
        {
            get { return new RectI(); }
        }

        public virtual Vector2I? StartGrid
        {
            get { return null; }
        }

        /// <summary>
        /// Removal cells are stored relative to the cell and offset here into floor tile
        /// coordinates.
        /// </summary>
        public virtual List<Vector2I> RemoveList
        {
            get
            {
                return removeList.Map(v => v + new Vector2I(xPos * outSize, yPos * outSize));
            }
        }

        public virtual IngameTileImage roomImage()
        {
            return null;
        }

        /// <summary>
        /// The default selectors put every doorway at the middle of its side, e.g. 17 / 2 = 8.
        /// </summary>
        protected int SelectBlockCenterLeftLink()
        {
            return outSize / 2;
        }

        protected int SelectBlockCenterTopLink()
        {
            return outSize / 2;
        }

        protected int SelectBlockCenterRightLink()
        {
            return outSize / 2;
        }

        protected int SelectBlockCenterBottomLink()
        {
            return outSize / 2;
        }

        /// <summary>
        /// Blocks on the same row are joined through the right side of the one with the smaller
        /// xPos and the left side of the other; otherwise through the bottom of the one with the
        /// smaller yPos and the top of the other. Only the left or top block records the target
        /// coordinate. The generator calls this only for neighbouring cells.
        /// </summary>
        public static void Link(Block a, Block b)
        {
            if (a.yPos == b.yPos)
            {
                if (a.xPos < b.xPos)
                {
                    a.linkPoints.rightY = a.linkSelector.SelectRightY();
                    b.linkPoints.leftY = b.linkSelector.SelectLeftY();
                    a.linkPoints.targetLeftY = b.linkPoints.leftY.GetValueOrDefault();
                }
                else
                {
                    b.linkPoints.rightY = b.linkSelector.SelectRightY();
                    a.linkPoints.leftY = a.linkSelector.SelectLeftY();
                    b.linkPoints.targetLeftY = a.linkPoints.leftY.GetValueOrDefault();
                }
            }
            else
            {
                if (a.yPos < b.yPos)
                {
                    a.linkPoints.bottomX = a.linkSelector.SelectBottomX();
                    b.linkPoints.topX = b.linkSelector.SelectTopX();
                    a.linkPoints.targetTopX = b.linkPoints.topX.GetValueOrDefault();
                }
                else
                {
                    b.linkPoints.bottomX = b.linkSelector.SelectBottomX();
                    a.linkPoints.topX = a.linkSelector.SelectTopX();
                    b.linkPoints.targetTopX = a.linkPoints.topX.GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to adjust the finished room; the base does nothing.
        /// </summary>
        public virtual void AfterSet(IngameRoom room)
        {

        }
    }
}
