namespace CALVAVO.Common.Geometry
{
  ///<summary>A rectangle on a drawing, from its top left corner and its size</summary>
  public struct Rect
  {
    ///<summary>Constructor from the top left corner and the size</summary>
    public Rect(double left, double top, double width, double height) {
      Left = left;
      Top = top;
      Width = width;
      Height = height;
    }

    ///<summary>Returns the left edge</summary>
    public double Left { get; }

    ///<summary>Returns the top edge</summary>
    public double Top { get; }

    ///<summary>Returns the width</summary>
    public double Width { get; }

    ///<summary>Returns the height</summary>
    public double Height { get; }
  }
}
