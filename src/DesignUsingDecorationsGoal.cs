/*
 * Counts designs that use at least one decoration: while subscribed, each raise of the portfolio's
 * decoration event adds one through TestForComplete, and the goal completes once Quantity is
 * reached. Description uses the singular wording when Quantity is 1.
 */
using UnityEngine;

public class DesignUsingDecorationsGoal : Goal
{
  public DesignUsingDecorationsGoal()
  {
  }

  public override string Description
  {
    get
    {
      string description = string.Empty;

      if (Quantity == 1)
      {
        description = "Design a piece of clothing that uses at least one decoration!";
      }
      else
      {
        description = "Design " + Quantity + " pieces of clothing that use at least one decoration each!";
      }						
			return description;
    }
  }

  public override void Subscribe()
  {
    AppModel.Instance.PortfolioManager.OnDesignedPieceUsingDecorationEvent += TestDesignUsingDecorationsGoalForComplete;
  }

  public override void Unsubscribe()
  {
    AppModel.Instance.PortfolioManager.OnDesignedPieceUsingDecorationEvent -= TestDesignUsingDecorationsGoalForComplete;
  }

  private void TestDesignUsingDecorationsGoalForComplete()
  {
    TestForComplete();
  }

}
