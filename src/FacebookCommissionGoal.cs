/*
 * Describes a goal of completing Facebook client requests; its empty Subscribe and Unsubscribe
 * hook no event, and GoalsManager.CreateGoal maps this type to null instead of building it.
 */
using UnityEngine;

public class FacebookCommissionGoal : Goal
{
  public FacebookCommissionGoal()
  {
  }

  public override string Description
  {
    get
    {
      string description = string.Empty;
      if (Quantity == 1)
      {
        description = "Complete a Facebook Client Request";
      }
      else
      {
        description = "Complete " + Quantity + " Facebook Client Requests!";
      }
      return description;
    }
  }

  public override void Subscribe()
  {
  }

  public override void Unsubscribe()
  {
  }
}
