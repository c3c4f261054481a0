/*
 * ListBox subclass for function entries that lets the user reorder them by dragging and copy one
 * through a right-click menu. OnApplyTemplate wires the handlers and gives every item a code-built
 * style carrying mouse and drag events plus one shared context menu. A left press on a DragBorder
 * element while not connected arms bDragReady; moving past the system drag distance then starts
 * DoDragDrop with a half-opaque DragAdorner ghost, which QueryContinueDrag keeps under the cursor.
 * Drop moves the item within FunctionData of the controller shown in the current tab, and
 * bDragReady is cleared on button release and at the end of Drop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Shapes;

using static JalneZo.Common;
using System.Windows.Documents;
using System.Windows.Interop;

namespace JalneZo.Themes.CustomControls.Item
{
    public class FunctionListBox : ListBox
    {
        // ドラッグ&ドロップのゴースト作る用
        private class DragAdorner : Adorner
        {
            /// <summary>
            /// Rectangle filled with a VisualBrush of the dragged item; it is the adorner's only
            /// visual child.
            /// </summary>
            protected UIElement _child;
            /// <summary>
            /// Press point inside the dragged item, subtracted from the offsets so the cursor keeps
            /// its grip point on the ghost.
            /// </summary>
            protected double XCenter;
            protected double YCenter;
            private double _leftOffset;
            private double _topOffset;

            public DragAdorner(UIElement owner)
                : base(owner)
            {
            }

            public DragAdorner(UIElement owner, UIElement adornElement, double opacity, Point dragPos)
                : base(owner)
            {
                // The VisualBrush draws the item's current appearance at the given opacity.
                var brush = new VisualBrush(adornElement);
                brush.Opacity = opacity;
                // Sized from the item's descendant bounds, so the ghost matches the item's
                // rendered extent.
                var bounds = VisualTreeHelper.GetDescendantBounds(adornElement);

                var rectangle = new Rectangle();
                rectangle.Width = bounds.Width;
                rectangle.Height = bounds.Height;

                XCenter = dragPos.X;
                YCenter = dragPos.Y;
                rectangle.Fill = brush;
                _child = rectangle;
            }

            public double LeftOffset
            {
                get { return this._leftOffset; }
                set
                {
                    // Example: with the drag started 10 px from the item's left edge, a pointer at
                    // 150 gives an offset of 140, so the ghost's left edge stays 10 px left of the
                    // pointer.
                    this._leftOffset = value - this.XCenter;
                    this.UpdatePosition();
                }
            }

            public double TopOffset
            {
                get { return this._topOffset; }
                set
                {
                    this._topOffset = value - this.YCenter;
                    this.UpdatePosition();
                }
            }

            private void UpdatePosition()
            {
                // Update makes the layer ask GetDesiredTransform again; before the adorner joins a
                // layer, Parent is null and nothing happens.
                var adorner = this.Parent as AdornerLayer;
                if (adorner != null)
                {
                    adorner.Update(this.AdornedElement);
                }
            }

            protected override Visual GetVisualChild(int index)
            {
                return _child;
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override System.Windows.Size MeasureOverride(System.Windows.Size finalSize)
            {
                _child.Measure(finalSize);
                return _child.DesiredSize;
            }

            protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
            {
                // Arranged at its desired size from the origin; all placement comes from the
                // transform.
                _child.Arrange(new Rect(_child.DesiredSize));
                return finalSize;
            }

            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                var result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
                // The layout transform comes first, then the shift that follows the pointer.
                result.Children.Add(new TranslateTransform(this._leftOffset, this._topOffset));
                return result;
            }
        }

        // マウスカーソルの位置を取得するクラス
        public static class CursorInfo
        {
            [StructLayout(LayoutKind.Sequential)]
            private struct POINT
            {
                public int X;
                public int Y;
            };

            // 現在のマウスカーソルの位置を取得する
            [DllImport("user32")]
            private static extern void GetCursorPos(out POINT pt);

            // 座標をスクリーン座標からクライアント座標に変換する
            [DllImport("user32.dll")]
            private static extern int ScreenToClient(IntPtr hwnd, ref POINT pt);

            /// <summary>
            /// Returns the cursor in device pixels relative to the client area of v's window
            /// handle; the caller converts the result to device-independent units.
            /// </summary>
            public static Point GetNowPosition(Visual v)
            {
                POINT pt;
                // 現在のマウスカーソルの位置を取得
                GetCursorPos(out pt);

                // 指定したエリアのハンドルをベースに相対的なマウスカーソル位置取得の場合
                var source = (HwndSource)PresentationSource.FromVisual(v);
                var hWnd = source.Handle;

                // 指定したエリアの左上を基準としたマウスカーソル座標に変換
                ScreenToClient(hWnd, ref pt);

                return new Point(pt.X, pt.Y);
            }
        }

        // ドラッグアンドドロップでアイテムを入れ替える
        private ListBox listBox;
        /// <summary>
        /// The item pressed last and the press point within it; the move handler only starts a drag
        /// from this same item.
        /// </summary>
        private ListBoxItem dragItem;
        private Point dragStartPos;
        /// <summary>
        /// Set only by a press on a DragBorder while disconnected, and cleared on button release
        /// and at the end of Drop.
        /// </summary>
        bool bDragReady = false;
        /// <summary>
        /// Non-null only while DoDragDrop runs, which also stops a second drag from starting.
        /// </summary>
        private DragAdorner dragGhost;

        static FunctionListBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FunctionListBox), new FrameworkPropertyMetadata(typeof(FunctionListBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // ドロップを可能に
            AllowDrop = true;

            // Drop and right-click are handled on the list itself; item-level events come from the
            // style built below.
            Drop += FunctionListBox_Drop;
            PreviewMouseRightButtonDown += FunctionListBox_PreviewMouseRightButtonDown;

            listBox = this;

            // One style object serves every item container, and its EventSetters route each item's
            // preview mouse and drag events to this instance.
            Style style = new Style(typeof(ListBoxItem));
            style.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(FunctionListBox_PreviewMouseLeftButtonDown)));
            style.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(FunctionListBox_PreviewMouseLeftButtonUp)));
            style.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseMoveEvent, new MouseEventHandler(FunctionListBox_PreviewMouseMove)));
            style.Setters.Add(new EventSetter(ListBoxItem.QueryContinueDragEvent, new QueryContinueDragEventHandler(FunctionListBox_QueryContinueDrag)));

            // リストアイテムのコンテキストメニュー
            var contextMenu = new ContextMenu();
            // One menu instance is shared by all items; its header is localized again on each
            // right-click.
            var menuItem = new MenuItem { Header = "選択したファンクションをコピー" };
            // クリック時コールバック
            menuItem.Click += (s, e) =>
            {
                // PlacementTarget identifies which item opened the shared menu.
                if(contextMenu.PlacementTarget is ListBoxItem li)
                {
                    if (ItemsControl.ItemsControlFromItemContainer(li) is ListBox parentListBox)
                    {
                        // The controller is the first ancestor of the list whose DataContext is a
                        // ControllerDataClass.
                        ControllerDataClass controllerData = FindAncestorDataContext<ControllerDataClass>(parentListBox);
                        if (controllerData != null)
                        {
                            controllerData.FunctionCopy((FunctionClass)li.DataContext);

                        }
                    }
                }
            };
            contextMenu.Items.Add(menuItem);

            style.Setters.Add(new Setter(ContextMenuProperty, contextMenu));

            // This assignment replaces any ItemContainerStyle set before the template was applied.
            ItemContainerStyle = style;
        }

        /// <summary>
        /// Starts at child itself and climbs the visual tree, returning the first DataContext of
        /// type T, or null once the root is passed.
        /// </summary>
        public static T FindAncestorDataContext<T>(DependencyObject child)
            where T : class
        {
            var parent = child;
            while (parent != null)
            {
                if (parent is FrameworkElement element
                    && element.DataContext is T modelData) return modelData;

                parent = VisualTreeHelper.GetParent(parent);
            }
            return default;
        }
        private void FunctionListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            //アイテムが選択しているかどうか調べる
            DependencyObject depObj = e.OriginalSource as DependencyObject;
            // Walks up from the clicked element to its ListBoxItem; if the click missed every
            // item, the result is null.
            while (depObj != null && !(depObj is ListBoxItem))
            {
                depObj = VisualTreeHelper.GetParent(depObj);
            }
            var li = depObj as ListBoxItem;   // 右クリックされたアイテム

            // Selects the item before the menu opens, then sets the copy entry's localized text
            // and enables it only while MainEnabled is true. Items whose menu is empty are left
            // unselected.
            if (li != null)
            {
                // 操作不能は選択させない
                if (li.ContextMenu.Items.Count > 0)
                {
                    // アイテム選択（右クリック・メニュー表示する前）
                    listBox.SelectedItem = li.DataContext;

                    ((MenuItem)li.ContextMenu.Items[0]).Header = App.GetWord("選択したファンクションをコピー");
                    ((MenuItem)li.ContextMenu.Items[0]).IsEnabled = MotoData.m_CommonData.ConnectionStatusData.MainEnabled;
                }
            }
        }

        private void FunctionListBox_Drop(object sender, DragEventArgs e)
        {
            if (bDragReady == true)
            {
                // The drop point, relative to the list, is compared against each item's vertical
                // midpoint.
                var sourcePoint = e.GetPosition(listBox);
                // The dragged data is the ListBoxItem itself, as passed to DoDragDrop.
                var droppedData = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
                if (droppedData == null)
                {
                    bDragReady = false;
                    return;
                }
                // ドラッグ元のアイテムを削除してドロップした位置への挿入は、
                // ドラッグ先のアイテムのIndexが変わってしまい面倒なので、
                // まずドラッグ先のIndexを求めておいて処理を行う。
                FunctionClass data = droppedData.DataContext as FunctionClass;
                // The index is looked up in the current tab's FunctionData, so container indexes
                // below are treated as indexes into that collection.
                int oldIndex = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.IndexOf(data);

                for (int i = 0, count = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Count; i < count; i++)
                {
                    // Containers that were not generated give null and are skipped.
                    var item = listBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item != null)
                    {
                        // マウスポインタが前半分に入っているか。
                        var centerPoint = listBox.PointFromScreen(item.PointToScreen(new Point(0, item.ActualHeight / 2)));
                        // The target is the first item whose midpoint lies below the drop point.
                        // Moving index 1 before item 3 calls Move(1, 2), because removing index 1
                        // shifts item 3 to index 2. Moving index 4 before item 2 calls Move(4, 2).
                        if (sourcePoint.Y < centerPoint.Y)
                        {
                            // 前半分にあるならば、そのアイテムを直前に移動。
                            // ドラッグ元のindexがドラッグ先のindexより大きいか否かにより、
                            // 挿入indexを、求めたドラッグ先のindexと同じにするか1減らすかを分け、
                            // ドラッグ先のアイテムの前に、ドラッグ元のアイテムを挿入する
                            MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Move(oldIndex, oldIndex < i ? i - 1 : i);
                            bDragReady = false;
                            return;
                        }
                    }
                }
                // 最後の方にあるならば、ドラッグ元アイテムを削除し、リストの一番最後に追加
                int NewIndex = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Count - 1;
                // No midpoint lay below the drop point, so the item goes to the last index.
                MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Move(oldIndex, NewIndex);


            }
            bDragReady = false;
            Console.WriteLine(false);
        }

        // ドラッグアンドドロップ中に呼ばれるイベント
        private void FunctionListBox_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (dragGhost != null)
            {
                if(bDragReady == true)
                {
                    // カーソルの位置を取得して、dragGhostの位置を再設定
                    Point mosPos = CursorInfo.GetNowPosition(Window.GetWindow(this));
                    // Converts device pixels to device-independent units, so the values match WPF
                    // coordinates under display scaling.
                    mosPos = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(mosPos);
                    // The list's top-left corner in window coordinates; subtracting it makes the
                    // offsets relative to the adorned list.
                    Point listPos = Window.GetWindow(this).PointFromScreen(listBox.PointToScreen(new Point(0, 0)));
                    dragGhost.LeftOffset = mosPos.X - listPos.X;
                    dragGhost.TopOffset = mosPos.Y - listPos.Y;
                }

            }
        }

        private void FunctionListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (bDragReady == true)
                {
                    var li = sender as ListBoxItem;
                    // ドラッグ中にゴースト作成。
                    // ドラッグゴーストはドラッグ開始時のマウスカーソルの位置を基準にするため、
                    // マウスボタンが押されていない、ドラッグゴーストが作られて
                    // いない、LeftButtonDownイベント発火時と違うアイテムなら何もしない。
                    if (e.LeftButton == MouseButtonState.Pressed && dragGhost == null && dragItem == li)
                    {
                        // Distance is measured from the press point, in the same item's
                        // coordinates, against the system minimum drag distances.
                        var currentPos = e.GetPosition(li);
                        // マウス移動距離が規定以内ならば何もしない。
                        if (Math.Abs(currentPos.X - dragStartPos.X) > SystemParameters.MinimumHorizontalDragDistance
                            || Math.Abs(currentPos.Y - dragStartPos.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            // ドラッグ開始
                            listBox.AllowDrop = true;
                            // The ghost goes in the adorner layer above the list at half opacity,
                            // gripped at dragStartPos.
                            var layer = AdornerLayer.GetAdornerLayer(listBox);
                            dragGhost = new DragAdorner(listBox, li, 0.5, dragStartPos);
                            layer.Add(dragGhost);
                            // DoDragDrop blocks until the drop or cancel, so the cleanup below
                            // runs after the drag ends.
                            DragDrop.DoDragDrop(li, li, DragDropEffects.Move);
                            layer.Remove(dragGhost);
                            dragGhost = null;
                            dragItem = null;
                            listBox.AllowDrop = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message); ;
            }
        }

        /// <summary>
        /// The drag is armed only when the pressed element's type name is DragBorder and Connect is
        /// false, but the item and press point are recorded on every press.
        /// </summary>
        private void FunctionListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ドラッグ中のゴースト作成に必要な情報を取得
            if (e.OriginalSource.GetType().Name == "DragBorder" && MotoData.m_CommonData.ConnectionStatusData.Connect == false)
            {
                bDragReady = true;
                Console.WriteLine(true);
            }
            dragItem = sender as ListBoxItem;
            dragStartPos = e.GetPosition(dragItem);
        }

        private void FunctionListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button disarms the drag, so a later move starts nothing.
            bDragReady = false;
            Console.WriteLine(false);
        }
    }
}
