namespace CALVAVO.Common.Geometry
{
  ///<summary>A point on a drawing</summary>
  public struct Point
  {
    ///<summary>Constructor from the coordinates</summary>
    public Point(double x, double y) {
      X = x;
      Y = y;
    }

    ///<summary>Returns the horizontal coordinate</summary>
    public double X { get; }

    ///<summary>Returns the vertical coordinate</summary>
    public double Y { get; }
  }
}
