/*
 * Goal to make a design for the client named _clientName that uses a decoration or material listed
 * in the secondary tags, checked on each design created in the portfolio.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Fashion;

public class UseForClientGoal : Goal {
	

	public override string Description {
		get { return "Make a design using the  " + _secondaryTags + " " + _primaryTag.ToLower() + " for " + _clientName + "."; }
	}
	
	public override void Subscribe()
	{
		AppModel.Instance.PortfolioManager.OnDesignCreated += TestForUseForClientGoalComplete;
	}
	
	public override void Unsubscribe()
	{
		AppModel.Instance.PortfolioManager.OnDesignCreated -= TestForUseForClientGoalComplete;
	}
	
	public virtual void TestForUseForClientGoalComplete(DesignedClothesItem design, ClientRequest clientRequest)
	{
		// Each matching decoration or material adds one, so a single design with two listed items
		// counts twice; designs with no request or client are ignored.
		if (clientRequest != null && clientRequest.RequestingClient != null && clientRequest.RequestingClient.Name.Equals(_clientName))
		{
			List<string> desiredDecorations = GetSecondaryTagsArray();
			foreach (ClothesDecoration deco in design.DecorationsUsed)
			{
				if (desiredDecorations.Contains(deco.Name))
				{
					TestForComplete(1);
				}
			}
			foreach (ClothesMaterial mat in design.MaterialsUsed)
			{
				if (desiredDecorations.Contains(mat.Name))
				{
					TestForComplete(1);
				}
			}
		}
	}
}
