/*
 * Clones widgets by instantiating copies of their GameObjects under the same parent, and can
 * spread clones of one widget over a grid. CloneWidgetGrid keeps the source as cell (0,0), then
 * places, renames and visits each clone in row-major order. A second pass links every cell's left,
 * right, up and down navigation targets to its grid neighbours.
 */
using System;
using UnityEngine;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Utils;

namespace Lunar.UI
{
    public static class WidgetUtils
    {
        /// <summary>
        /// Prepares the source, then marks the copy DontSave so Unity does not write it into the
        /// scene. The copy is attached to the source's parent with local position zero and scale
        /// one, and the parent widget, if any, gets UpdateChildren.
        /// </summary>
        private static UIWidget DeepClone(UIWidget source) {
            source.Prepare();

            UIWidget parentWidget = source.Parent;

            Transform parentTransform = source.transform.parent;
            GameObject target = UnityEngine.Object.Instantiate<GameObject>(source.gameObject);
            target.hideFlags = HideFlags.DontSave;
            target.transform.SetParent(parentTransform);
            target.transform.localPosition = Vector3.zero;
            target.transform.localScale = Vector3.one;

            UIWidget widget = target.GetComponent<UIWidget>();

            if (parentWidget != null) {
                parentWidget.UpdateChildren();
            }

            return widget;
        }

        public static T CloneWidget<T>(T source) where T : UIWidget {
            return (T)DeepClone(source);
        }

        public static void CloneWidgetGrid<T>(T source, int columns, int rows, Action<T> visitor=null) where T : UIWidget {
            // Cells step by the widget size plus one tile; with tilesX 3, column 2 sits at
            // PositionX + 8.
            int targetTilesX = source.tilesX + 1;
            int targetTilesY = source.tilesY + 1;

            // Row-major, with index j + i*columns; slot 0 is the source itself.
            T[] cache = new T[columns * rows];
            cache[0] = source;

            if (visitor != null) {
                visitor(source);
            }

            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < columns; j++) {
                    if (j == 0 && i == 0) {
                        continue;
                    }

                    T target = (T)DeepClone(source);

                    int index = j + i * columns;
                    cache[index] = target;

                    target.PositionX = source.PositionX + j * targetTilesX;
                    target.PositionY = source.PositionY + i * targetTilesY;
                    // Every "0" in the source name becomes the index, so "slot0" at index 5 gives
                    // "slot5".
                    target.name = source.name.Replace("0", index.ToString());

                    if (visitor != null) {
                        visitor(target);
                    }
                }
            }

            // Linking waits for this second pass so that right and down neighbours already exist.
            // Left-column and top-row cells inherit the source's outer targets, and right and
            // bottom edges get no assignment here.
            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < columns; j++) {
                    if (j == 0 && i == 0) {
                        continue;
                    }

                    int index = j + i * columns;
                    T widget = cache[index];

                    if (j > 0) {
                        widget.TargetLeft = cache[index - 1];
                    } else {
                        widget.TargetLeft = source.TargetLeft;
                    }

                    if (i > 0) {
                        widget.TargetUp = cache[index - columns];
                    } else {
                        widget.TargetUp = source.TargetUp;
                    }

                    if (j < columns-1) {
                        widget.TargetRight = cache[index + 1];
                    }

                    if (i < rows - 1) {
                        widget.TargetDown = cache[index + columns];
                    }
                }
            }

            // The source is linked last, to its right and lower neighbours.
            if (columns > 1) {
                source.TargetRight = cache[1];
            }

            if (rows > 1) {
                source.TargetDown = cache[columns];
            }
        }
    }
}
