using System;
using System.Drawing;

namespace ClearTerminal
{
  /// <summary>
  /// Colors for the terminal control
  /// </summary>
  public class Style: IDisposable
  {
    private Color foreColor;
    private Color backColor;
    private Brush backBrush;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="foregroundColor">Text color for this style</param>
    /// <param name="backgroundColor">Back color for this style</param>
    public Style(Color foregroundColor, Color backgroundColor)
    {
      // Assigning through the property ensures the background brush exists as soon as the style is
      // constructed.
      ForeColor = foregroundColor;
      BackColor = backgroundColor;
    }

    /// <summary>
    /// Required for IDisposable
    /// </summary>
    public void Dispose()
    {
      // Does not clear the field, so the BackBrush getter still returns the disposed brush
      // afterwards.
      if (backBrush != null) backBrush.Dispose();
    }


    /// <summary>
    /// Foreground color
    /// </summary>
    public Color ForeColor
    {
      get { return foreColor; }
      set { foreColor = value; }
    }

    /// <summary>
    /// Background color
    /// </summary>
    public Color BackColor
    {
      get { return backColor; }
      set
      {
        // Disposes the old brush before replacing it, so changing the colour repeatedly never
        // leaves GDI brushes undisposed.
        if (backBrush != null) backBrush.Dispose();
        backColor = value;
        backBrush = new SolidBrush(value);
      }
    }

    /// <summary>
    /// Background Brush (for GDI+)
    /// </summary>
    internal Brush BackBrush
    {
      // Owned by this style; callers must not dispose it, since BackColor and Dispose already do.
      get { return backBrush; }
    }
  }
}
