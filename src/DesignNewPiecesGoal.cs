/// <summary>
/// Counts new designs toward Quantity: while subscribed, each raise of the design-created event
/// adds one through TestForComplete, and the goal completes at Quantity; the handler is virtual, so
/// a subclass can change what counts.
/// </summary>
public class DesignNewPiecesGoal : Goal
{
  public DesignNewPiecesGoal()
  {
  }

  public override string Description
  {
    get
    {
      return "Design " + Quantity + " new pieces.";
    }
  }

  public override void Subscribe()
  {
    AppModel.Instance.PortfolioManager.OnDesignCreated += TestForDesignNewPiecesGoalComplete;
  }

  public override void Unsubscribe()
  {
    AppModel.Instance.PortfolioManager.OnDesignCreated -= TestForDesignNewPiecesGoalComplete;
  }

  public virtual void TestForDesignNewPiecesGoalComplete(DesignedClothesItem designedClothesItem, ClientRequest clientRequest)
  {
    TestForComplete();
  }
}
