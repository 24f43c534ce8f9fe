/*
 * Loads a preset room from master data by id and parses its mapping text into integer rows. It
 * builds a tile image from those rows, and that build registers traps as extra pieces. The image
 * is centred in the block through xOffset and yOffset. All four link selectors point at the
 * image's centre column or row. roomImage draws the preset onto an empty outSize canvas and carves
 * roads of 1 from the linked block edges in toward it.
 */
using System;
using System.Collections.Generic;

namespace IngameAutomaticRoom {
    internal class PresetBlock : Block {
        public PresetRoomMasterModel roomPreset;
        public int[][]               mapping;
        public IngameTileImage       image;
        public int                   xOffset;
        public int                   yOffset;

        public PresetBlock(
            int presetId,
            int id,
            int x,
            int y,
            int size,
            int maxSize) : base(id, x, y, size, maxSize) {
            roomPreset =
                MasterManager.Instance.RoomMasters
                             .getOrNull(presetId);
            
            // The callback passed to Create adds one trap ExtraPiece at (_x, _y) with the given id
            // each time it is called.
            mapping = toValues(roomPreset.mapping);
            image = IngameTileImage.Create(mapping, (_x, _y, _id) => {
                extraPieces.Add(ExtraPiece.CreateTrap(new Vector2I(_x, _y), _id, 1));
            });
            // Integer division centres the preset and leaves any odd extra cell on the right or
            // top. With roomSize 11 and image width 7, the image starts at column 2.
            xOffset =
                (this.roomSize - this.image.width) / 2;
            yOffset =
                (this.roomSize - this.image.height) / 2;

            IsPreset = true;
            // The top and left selectors also store their value in linkPoints. The bottom and
            // right selectors return the same centre without storing it.
            this.linkSelector.SelectTopX = GetRoomRectCenterX;
            this.linkSelector.SelectBottomX = () => xOffset + image.width / 2;
            this.linkSelector.SelectRightY = () => yOffset + image.height / 2;
            this.linkSelector.SelectLeftY = GetRoomRectCenterY;
        }

        /// <summary>
        /// Splits the text on newlines into rows and on commas into values. A row ends at its first
        /// empty field, so a trailing comma is ignored and a blank line gives an empty row. Any
        /// field that int.Parse rejects throws.
        /// </summary>
        internal static int[][] toValues(string str) {
            var splits   = str.Split('\n');
            var valuesList = new List<int[]>();

            foreach (var split in splits) {
                var valueStrs = split.Split(',');
                var values  = new List<int>();

                foreach (var valueStr in valueStrs) {
                    if (valueStr.Length <= 0) break;

                    values.Add(int.Parse(valueStr));
                }

                valuesList.Add(values.ToArray());
            }
            
            // After the reversal the last text line becomes row 0. For example, "1,2\n3,4" yields
            // [[3,4],[1,2]].
            valuesList.Reverse();

            return valuesList.ToArray();
        }

        /// <summary>
        /// Returns the preset image's footprint in world grid units: the block origin (xPos and
        /// yPos times outSize) plus the centring offset, sized to the image.
        /// </summary>
        public override RectI InSide {
            get {
                return new RectI(xOffset + xPos * outSize,
                                 yOffset + yPos * outSize, image.width,
                                 image.height);
            }
        }
        
        /// <summary>
        /// Works out the image's centre row and also writes it to linkPoints.leftY, so choosing the
        /// left link marks that link as present for roomImage.
        /// </summary>
        protected int GetRoomRectCenterY() {
            return (linkPoints.leftY = yOffset + image.height / 2).Value;
        }

        protected int GetRoomRectCenterX() {
            return (linkPoints.topX = xOffset + image.width / 2).Value;
        }

        /// <summary>
        /// The local image hides the field, so inside this method this.image is the preset. tiles
        /// is read as a flat array in which cell (x, y) sits at y * outSize + x.
        /// </summary>
        public override IngameTileImage roomImage() {
            var image = IngameTileImage.CreateEmpty(outSize, outSize, 0);
            
            image.DrawImage(xOffset, yOffset, this.image);
            var tiles = image.tiles;
            
            // The top road runs down from row 0 in column topX. It stops at the first cell that
            // already holds 1 or 4 and overwrites any other value on the way with 1.
            if (linkPoints.topX != null) {
                var targetX = linkPoints.topX.GetValueOrDefault();
                for (var y = 0; y < outSize; y++) {
                    if (tiles[y * outSize + targetX] == 1 ||
                        tiles[y * outSize + targetX] == 4)
                        break;
                    tiles[y * outSize + targetX] = 1;
                }
            }
            
            // Same as the top road, but it runs right from column 0 along row leftY.
            if (linkPoints.leftY != null) {
                var targetY = linkPoints.leftY.GetValueOrDefault();
                for (var x = 0; x < outSize; x++) {
                    if (tiles[targetY * outSize + x] == 1 ||
                        tiles[targetY * outSize + x] == 4)
                        break;
                    tiles[targetY * outSize + x] = 1;
                }
            }
            
            // The bottom road leaves from the image's center column. It then runs along the last
            // row to linkPoints.targetTopX, so it meets the neighbour's link at the cell edge.
            if (linkPoints.bottomX != null) {
                // Example: with image width 7 and xOffset 2, sourceX is 5. If targetTopX is 8, the
                // last row is then set to 1 from column 5 through 8.
                var sourceX = this.image.width / 2 + this.xOffset;
                for (var y = outSize - 1; y >= 0; y--) {
                    if (tiles[y * outSize + sourceX] == 1 ||
                        tiles[y * outSize + sourceX] == 4)
                        break;
                    tiles[y * outSize + sourceX] = 1;
                }

                var startX = sourceX;
                var endX   = linkPoints.targetTopX;

                // swap
                if (startX > endX) {
                    startX = linkPoints.targetTopX;
                    endX   = sourceX;
                }

                // The range is inclusive, so both end columns are written, and a single cell is
                // written when they are equal.
                for (var x = startX; x <= endX; x++) {
                    tiles[(outSize - 1) * outSize + x] = 1;
                }
            }

            // The same on the right: from the image's center row, then along the last column to
            // linkPoints.targetLeftY.
            if (linkPoints.rightY != null) {
                // The right road mirrors the bottom one. It runs left from the last column along
                // the image's centre row, then down or up the last column to targetLeftY.
                var sourceY = this.image.height / 2 + this.yOffset;

                for (var x = outSize - 1; x >= 0; x--) {
                    if (tiles[sourceY * outSize + x] == 1 ||
                        tiles[sourceY * outSize + x] == 4)
                        break;
                    tiles[sourceY * outSize + x] = 1;
                }

                var startY = sourceY;
                var endY   = linkPoints.targetLeftY;

                // swap
                if (startY > endY) {
                    startY = linkPoints.targetLeftY;
                    endY   = sourceY;
                }

                for (var y = startY; y <= endY; y++) {
                    tiles[y * outSize + (outSize - 1)] = 1;
                }
            }
            
            return image;
        }
    }
}
