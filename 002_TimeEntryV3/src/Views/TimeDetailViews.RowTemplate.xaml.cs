/*
 * Builds one list row as a ViewCell: a horizontal stack holding a check box bound to "delete", a
 * bold gray label bound to "Project", and a smaller dark label bound to "Hours" pushed to the
 * right edge. LoadDataTemplate creates a fresh set of controls on every call, so no control
 * instance is shared between rows. The only state it reads is root, the owning page, whose
 * CheckBox_CheckedChanged handler is attached to every check box produced. The bindings carry
 * paths only and resolve against whatever BindingContext the returned cell is given.
 */
#pragma warning disable
namespace TimeEntryV3.Views {
public partial class TimeDetailViews : global::Microsoft.Maui.Controls.ContentPage {
private sealed partial class RowTemplate
{
/// <summary>
/// Owning page whose handler each row's check box subscribes to; it must be assigned before
/// LoadDataTemplate runs, because the subscription dereferences it.
/// </summary>
internal TimeDetailViews root;
/// <summary>
/// Returns the ViewCell typed as object. All controls, bindings and the name scope are created up
/// front and only then configured and nested, so the order of the declarations below does not
/// affect the resulting tree.
/// </summary>
internal object LoadDataTemplate()
{
global::Microsoft.Maui.Controls.Xaml.BindingExtension deleteBinding = new global::Microsoft.Maui.Controls.Xaml.BindingExtension();
global::Microsoft.Maui.Controls.CheckBox chkDelete = new global::Microsoft.Maui.Controls.CheckBox();
global::Microsoft.Maui.Controls.StackLayout checkBoxStack = new global::Microsoft.Maui.Controls.StackLayout();
global::Microsoft.Maui.Controls.Xaml.BindingExtension projectBinding = new global::Microsoft.Maui.Controls.Xaml.BindingExtension();
global::Microsoft.Maui.Controls.Label lblProject = new global::Microsoft.Maui.Controls.Label();
global::Microsoft.Maui.Controls.StackLayout projectStack = new global::Microsoft.Maui.Controls.StackLayout();
global::Microsoft.Maui.Controls.Xaml.BindingExtension hoursBinding = new global::Microsoft.Maui.Controls.Xaml.BindingExtension();
global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
global::Microsoft.Maui.Controls.StackLayout hoursStack = new global::Microsoft.Maui.Controls.StackLayout();
global::Microsoft.Maui.Controls.StackLayout rowStack = new global::Microsoft.Maui.Controls.StackLayout();
global::Microsoft.Maui.Controls.ViewCell viewCell = new global::Microsoft.Maui.Controls.ViewCell();
// Giving each cell its own name scope keeps the "chkDelete" name local to that cell. Many rows can
// then register the same name without clashing with each other or with the page's names.
global::Microsoft.Maui.Controls.Internals.NameScope nameScope = new global::Microsoft.Maui.Controls.Internals.NameScope();
global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope((global::Microsoft.Maui.Controls.BindableObject)viewCell, (global::Microsoft.Maui.Controls.Internals.INameScope)nameScope);
((global::Microsoft.Maui.Controls.Internals.INameScope)nameScope).RegisterName ("chkDelete", chkDelete);
// StyleId is filled from the registered name only when nothing else has set it, so an existing
// StyleId is kept.
if (((global::Microsoft.Maui.Controls.Element)chkDelete).StyleId == null) ((global::Microsoft.Maui.Controls.Element)chkDelete).StyleId = "chkDelete";
((global::Microsoft.Maui.Controls.BindableObject)rowStack).SetValue(global::Microsoft.Maui.Controls.StackLayout.OrientationProperty, global::Microsoft.Maui.Controls.StackOrientation.Horizontal);
((global::Microsoft.Maui.Controls.BindableObject)rowStack).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
((global::Microsoft.Maui.Controls.BindableObject)checkBoxStack).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
((global::Microsoft.Maui.Controls.BindableObject)checkBoxStack).SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 0d);
// The binding targets IsChecked, so toggling the box reads from and writes back to the "delete"
// member of the row's data object, matched exactly as spelled here.
deleteBinding.Path = "delete";
// ProvideValue turns the extension into a BindingBase using only the Path set above; no service
// provider is needed because no source or converter is specified.
global::Microsoft.Maui.Controls.BindingBase deleteBindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)deleteBinding).ProvideValue((global::System.IServiceProvider)null);
((global::Microsoft.Maui.Controls.BindableObject)chkDelete).SetBinding(global::Microsoft.Maui.Controls.CheckBox.IsCheckedProperty, deleteBindingBase);
// The page receives every row's CheckedChanged event through this one handler. The sender is the
// particular CheckBox, and its BindingContext identifies the row. The event can also fire when the
// bound "delete" value changes IsChecked, not just on user taps.
chkDelete.CheckedChanged += new global::System.EventHandler<global::Microsoft.Maui.Controls.CheckedChangedEventArgs>(root.CheckBox_CheckedChanged);
((global::Microsoft.Maui.Controls.BindableObject)chkDelete).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
((global::Microsoft.Maui.Controls.Layout)checkBoxStack).Children.Add((global::Microsoft.Maui.IView)chkDelete);
((global::Microsoft.Maui.Controls.Layout)rowStack).Children.Add((global::Microsoft.Maui.IView)checkBoxStack);
((global::Microsoft.Maui.Controls.BindableObject)projectStack).SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 0d);
((global::Microsoft.Maui.Controls.BindableObject)projectStack).SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d, 0d, 0d, 0d));
((global::Microsoft.Maui.Controls.BindableObject)lblProject).SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Gray);
// Text comes from the row's "Project" member; the label is gray, bold, 15 point and left aligned
// within its zero-spacing, zero-padding stack.
projectBinding.Path = "Project";
global::Microsoft.Maui.Controls.BindingBase projectBindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)projectBinding).ProvideValue((global::System.IServiceProvider)null);
((global::Microsoft.Maui.Controls.BindableObject)lblProject).SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, projectBindingBase);
((global::Microsoft.Maui.Controls.BindableObject)lblProject).SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
((global::Microsoft.Maui.Controls.BindableObject)lblProject).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
((global::Microsoft.Maui.Controls.BindableObject)lblProject).SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 15d);
((global::Microsoft.Maui.Controls.BindableObject)lblProject).SetValue(global::Microsoft.Maui.Controls.Label.FontAttributesProperty, global::Microsoft.Maui.Controls.FontAttributes.Bold);
((global::Microsoft.Maui.Controls.Layout)projectStack).Children.Add((global::Microsoft.Maui.IView)lblProject);
((global::Microsoft.Maui.Controls.Layout)rowStack).Children.Add((global::Microsoft.Maui.IView)projectStack);
((global::Microsoft.Maui.Controls.BindableObject)hoursStack).SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 0d);
((global::Microsoft.Maui.Controls.BindableObject)hoursStack).SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.EndAndExpand);
((global::Microsoft.Maui.Controls.BindableObject)hoursStack).SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d, 0d, 10d, 0d));
((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, new global::Microsoft.Maui.Graphics.Color(0.2f, 0.2f, 0.2f, 1f));
// Hours text is bound here. Its stack uses EndAndExpand with 10 units of right padding, so the
// value sits against the row's right edge at 13 point in dark gray (RGB 0.2 each, fully opaque).
hoursBinding.Path = "Hours";
global::Microsoft.Maui.Controls.BindingBase hoursBindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)hoursBinding).ProvideValue((global::System.IServiceProvider)null);
((global::Microsoft.Maui.Controls.BindableObject)label).SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, hoursBindingBase);
((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 13d);
((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
((global::Microsoft.Maui.Controls.Layout)hoursStack).Children.Add((global::Microsoft.Maui.IView)label);
((global::Microsoft.Maui.Controls.Layout)rowStack).Children.Add((global::Microsoft.Maui.IView)hoursStack);
// The horizontal stack becomes the cell's whole content; its vertical Center option centres it
// within the row's height.
viewCell.View = (global::Microsoft.Maui.Controls.View)rowStack;
// The caller receives a new, fully wired cell and becomes responsible for supplying its
// BindingContext.
return viewCell;
}
}
}
}
