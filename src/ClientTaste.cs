/*
 * Holds one taste of a client: a trait, whether it has been revealed, and whether its tip was
 * bought. Only the two flags are saved.
 */
using System.Collections.Generic;

public class ClientTaste
{
	public ClientTaste(Trait trait)
	{
		Revealed = false;
		TasteTrait = trait;
		TipPurchased = false;
	}
	
    public bool Revealed { get; set; }

    public Trait TasteTrait;

    public bool TipPurchased { get; set; }

    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("Revealed", Revealed);
        data.Add("TipPurchased", TipPurchased);
        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Revealed"))
        {
            Revealed = (bool)data["Revealed"];
        }

        if (data.ContainsKey("TipPurchased"))
        {
            TipPurchased = (bool)data["TipPurchased"];
        }
        else
        {
            // When TipPurchased is missing, it takes the Revealed value just set, so a revealed
            // taste also counts as having its tip bought.
            TipPurchased = Revealed;
        }
    }
}
