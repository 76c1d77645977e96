/*
 * Tracks a present count, the highest count recorded and a linked object; methods return new
 * values, except revert, which also sets PresentCount on the instance itself.
 */
namespace ZENNEFEN
{
  public struct GuiltyKnot
  {
    public int PresentCount;
    int MostCount;
    public object link;

    public GuiltyKnot(int PresentCount, int MostCount, object link)
    {
      this.PresentCount = PresentCount;
      this.MostCount = MostCount;
      this.link = link;
    }

    public GuiltyKnot fresh(object link)
    {
      // When the maximum is not exceeded, the passed link is ignored.
      if (MostCount < PresentCount)
        return new GuiltyKnot(PresentCount, PresentCount, link);
      return this;
    }

    public GuiltyKnot fresh2(object link)
    {
      return new GuiltyKnot(PresentCount, PresentCount, link);
    }

    public GuiltyKnot incCount()
    {
      return new GuiltyKnot(PresentCount + 1, MostCount, link);
    }

    public GuiltyKnot revert(int PresentCount)
    {
      this.PresentCount = PresentCount;
      return this;
    }
  }
}
