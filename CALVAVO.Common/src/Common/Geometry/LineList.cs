using System.Collections.Generic;

namespace CALVAVO.Common.Geometry
{
  ///<summary>A line drawn through points, in order</summary>
  public class LineList : List<Point>
  {
  }
}
