/*
 * Adds tap and long-press handling to native list cells. Every native view from the base renderer
 * is made clickable, and its Click and LongClick events forward to the Forms cell's
 * SendCustomTapped and LongPressedCommand.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using DalleNo.Droid.Renderers;
using DalleNo.ViewModel;
using static DalleNo.ViewModel.ViewModels;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Views.View;

[assembly: ExportRenderer(typeof(DalleNo.Views.Controls.CustomViewCell),typeof(CustomViewCellRenderer ))]

namespace DalleNo.Droid.Renderers {
    /// <summary>
    /// Sets tap and long-press handlers on native cells. The handlers of the renderer that wired
    /// a reused convertView before are removed first, so it never gets them twice.
    /// </summary>
    public class CustomViewCellRenderer : ViewCellRenderer {
        /// <summary>
        /// Records which renderer last wired each native view. Weak keys mean the table does not
        /// keep a discarded view alive.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<global::Android.Views.View, CustomViewCellRenderer> wiredBy =
            new System.Runtime.CompilerServices.ConditionalWeakTable<global::Android.Views.View, CustomViewCellRenderer>();

        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context) {
            global::Android.Views.View nativeCell = base.GetCellCore(item, convertView, parent, context);
            nativeCell.LongClickable = true;
            nativeCell.Clickable = true;
            // For a view seen for the first time, GetValue stores and returns this renderer. For a
            // reused view, it returns the previous renderer, whose handlers are removed before
            // this renderer's handlers are added.
            var wired = wiredBy.GetValue(nativeCell, v => this);
            nativeCell.LongClick -= wired.CellCore_LongClick;
            nativeCell.LongClick += CellCore_LongClick;
            nativeCell.Click -= wired.CellCore_Click;
            nativeCell.Click += CellCore_Click;
            wiredBy.AddOrUpdate(nativeCell, this);

            return nativeCell;
        }

        void CellCore_Click(object sender, EventArgs e) {
            var cell = (CustomViewCell)this.Cell;

            // A cell that has lost its binding context detaches both handlers from the view
            // instead of raising a tap.
            if (cell != null && cell.BindingContext == null) {
                var view = (global::Android.Views.View)sender;
                view.Click -= CellCore_Click;
                view.LongClick -= CellCore_LongClick;
            } else {
                cell?.SendCustomTapped();
            }
            
        }

        void CellCore_LongClick(object sender, LongClickEventArgs e) {
            var cell = (CustomViewCell)this.Cell;
            // A long press acts only when a command is set. Without a binding context it detaches
            // the handlers; otherwise it runs the command with the binding context as parameter.
            if (cell != null && cell.LongPressedCommand != null && cell.BindingContext == null) {
                var view = (global::Android.Views.View)sender;
                view.Click -= CellCore_Click;
                view.LongClick -= CellCore_LongClick;
            } else if (cell != null && cell.LongPressedCommand != null && cell.BindingContext != null) {
                    cell.LongPressedCommand.Execute(cell.BindingContext);
            }

        }

    }

}
