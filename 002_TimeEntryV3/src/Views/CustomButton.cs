namespace TimeEntryV3.Views;

/// <summary>
/// A button whose border and background are set through its own Custom* properties.
/// </summary>
public class CustomButton : Button
{
    public Color CustomBorderColor { get => BorderColor; set => BorderColor = value; }

    public Color CustomBackgroundColor { get => BackgroundColor; set => BackgroundColor = value; }

    public int CustomBorderRadius { get => CornerRadius; set => CornerRadius = value; }

    public double CustomBorderWidth { get => BorderWidth; set => BorderWidth = value; }
}
