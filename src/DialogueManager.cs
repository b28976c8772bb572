/*
 * Builds each client's speech lines from plist resources and assembles them into request,
 * commission and thanks sentences. ParseDialoguesFromPlist loads the shared design phrases and
 * trait order, and ParseClientsDialoguesFromPlist builds one Dialogue per client, sorting each
 * line into lists by its identifier. The public Create and Get methods then find the client's
 * Dialogue, pick lines at random with UnityEngine.Random, and fall back to fixed English text when
 * a client has none. Commission intro and outro share one remembered request and its chosen
 * indexes, so the intro is picked before the outro for each sentence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// One per client, filled line by line while parsing. ClientName and the collections build up
/// across that client's lines, while _text, Identifier, AssociatedTrait and IsAQuestion are
/// overwritten by each line and end up holding the last line's values.
/// </summary>
public class Dialogue
{
    #region Instance Properties

    public string ClientName {get; set;}
    public string AssociatedTrait { get; set; }
    public string Identifier { get; set; }
    public bool IsAQuestion { get; set; }
    public string _text { get; set; }

    public string _clientFarewell;
    public string _clientIntro;
    public List<string> _commissionIntro = new List<string>();
    public List<string> _commissionOutro = new List<string>();
    public List<string> _fbCommissionRetryText = new List<string>();
    public List<string> _generalThanks = new List<string>();
    /// <summary>
    /// Request outros grouped by trait name. Lines with no trait go under "General", and a key
    /// ending in "Always" holds lines that win whenever the request has that trait.
    /// </summary>
    public Dictionary<string, List<string>> _lineEndings = new Dictionary<string, List<string>>();
    /// <summary>
    /// Keyed by the intro text itself, so CreateBlurb can tell whether the intro it picked is a
    /// question.
    /// </summary>
    public Dictionary<string, bool> _lineIntroIsQuestion = new Dictionary<string, bool>();
    public List<string> _lineIntros = new List<string>();
    /// <summary>
    /// One line per trait name; a later line for the same trait replaces the earlier one.
    /// </summary>
    public Dictionary<string, string> _tasteThanks = new Dictionary<string, string>();
    public string _tastesReward;
    #endregion
}

public class DialogueManager
{
    #region Instance Properties
  
    /// <summary>
    /// Maps a trait name to the noun phrase used for a design whose primary trait has that name.
    /// </summary>
    protected Dictionary<string, string> _designPhrases = new Dictionary<string, string>();
    protected List<Dialogue> _dialogues = new List<Dialogue>();
    /// <summary>
    /// The order in which trait names are written as adjectives before the design phrase.
    /// </summary>
    protected List<string> _traitOrder = new List<string>();

    /// <summary>
    /// The commission whose intro and outro indexes are currently held, compared by reference.
    /// </summary>
    private CommissionClientRequest _lastCommission = null;
    private int _lastCommissionIntroIndex = 0;
    private int _lastCommissionOutroIndex = 0;
  
    #endregion
    #region Instance Methods

    public ReadOnlyCollection<Dialogue> GetDialogues()
    {
        return _dialogues.AsReadOnly();
    }

    protected void AddDialogue(Dialogue _dialogue)
    {
        _dialogues.Add(_dialogue);
    }

    /// <summary>
    /// Reads the "designPhrases" dictionary and the "traitOrder" list from a resource plist. Adding
    /// a phrase whose trait name is already present throws, so a second call on the same manager
    /// fails. Returns true whenever it does not throw.
    /// </summary>
    public bool ParseDialoguesFromPlist(string filenameDialogues)
    {
        // load in the dialogue stuff
        Dictionary<string, System.Object> dialoguesData = (Dictionary<string, System.Object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources(filenameDialogues));
        foreach (KeyValuePair<string, System.Object> kvp in (Dictionary<string, System.Object>)dialoguesData["designPhrases"])
        {
            _designPhrases.Add(kvp.Key, kvp.Value.ToString());
        }
        _traitOrder = ((List<object>)dialoguesData["traitOrder"]).Cast<String>().ToList();
        return true;
    }

    /// <summary>
    /// Must run after the clients are loaded. Each client's file is read from the resource path
    /// "Dialogues/" plus its DialoguePath, and every entry of its "lines" array is merged into that
    /// client's single Dialogue.
    /// </summary>
    public bool ParseClientsDialoguesFromPlist()
    {
        for (int i = 0; i < AppModel.Instance.ClientsManager.GetClients().Count; i++)
        {

            Dictionary<string, System.Object> clientData = (Dictionary<string, System.Object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources("Dialogues/" + AppModel.Instance.ClientsManager.GetClients()[i].DialoguePath));
            List<System.Object> dialoguesCollection = (List<System.Object>)clientData["lines"];            
            foreach (Dictionary<string, System.Object> dialoguesData in dialoguesCollection)
            {
                string clientName = AppModel.Instance.ClientsManager.GetClients()[i].Identifier;
                Dialogue dialogue = GetClientDialogue(clientName);
                if (dialogue == null)
                {
                    dialogue = new Dialogue();
                    dialogue.ClientName = clientName;
                    AddDialogue(dialogue);
                }
                
                // text value needs to be combined to an array
                if (dialoguesData["text"].GetType() == typeof(string))
                {
                    dialogue._text = (string)dialoguesData["text"];
                }
                else
                {
                    // Array text is joined with a comma and a line break, so ["Hi", "there"]
                    // becomes "Hi,\nthere"; a one-item array is used as it is.
                    List<String> textArray = ((List<object>)dialoguesData["text"]).Cast<String>().ToList();

                    bool isMultiLine = (textArray.Count > 1);
                    string completeText = String.Empty;
                    for (int j = 0; j < textArray.Count; j++)
                    {
                        completeText += textArray[j];
                        if (isMultiLine && j != textArray.Count - 1)
                        {
                            completeText += ",\n";
                        }
                    }
                    dialogue._text = completeText;
                }
                
                // not all items have an associated trait value (introduction)
                try
                {
                    // The bare catch also covers a value that is not a string, which likewise
                    // leaves the trait empty.
                    dialogue.AssociatedTrait = (String)dialoguesData["associatedTrait"];
                }
                catch
                {
                    dialogue.AssociatedTrait = String.Empty;
                }
               
                // Every line needs an identifier; a line without one throws out of the method.
                dialogue.Identifier = (String)dialoguesData["identifier"];

                if (dialogue.Identifier.Equals("introduction")) dialogue._clientIntro = dialogue._text;
                else if (dialogue.Identifier.Equals("farewell")) dialogue._clientFarewell = dialogue._text;
                else if (dialogue.Identifier.Equals("requestIntro"))
                {
                    // An empty string means the line is not a question. Any other value is
                    // converted to an integer, and any value above zero counts as a question.
                    if (dialoguesData["isAQuestion"].Equals(String.Empty))
                    {
                        dialogue.IsAQuestion = false;
                    }
                    else
                    {
                        dialogue.IsAQuestion = (Convert.ToInt32(dialoguesData["isAQuestion"])) > 0;
                    }
                    // Dictionary.Add throws if the same client repeats an intro text.
                    dialogue._lineIntroIsQuestion.Add(dialogue._text, dialogue.IsAQuestion);
                    dialogue._lineIntros.Add(dialogue._text);
                }
                else if (dialogue.Identifier.Equals("requestOutro"))
                {
                    string associatedTrait = dialogue.AssociatedTrait;
                    if (associatedTrait == null || associatedTrait.Equals(String.Empty))
                    {
                        associatedTrait = "General";
                    }

                    List<string> lines;
                    // The bucket for a trait is created the first time a line for that trait
                    // appears.
                    if (dialogue._lineEndings.ContainsKey(associatedTrait))
                    {
                        lines = dialogue._lineEndings[associatedTrait];
                    }
                    else
                    {
                        lines = new List<string>();
                        dialogue._lineEndings[associatedTrait] = lines;
                    }
                    lines.Add(dialogue._text);
                }
                else if (dialogue.Identifier.Equals("thanks"))
                {
                    dialogue._generalThanks.Add(dialogue._text);
                }
                else if (dialogue.Identifier.Equals("tasteThanks"))
                {
                    string associatedTrait = dialogue.AssociatedTrait;
                    dialogue._tasteThanks[associatedTrait] = dialogue._text;
                }
                else if (dialogue.Identifier.Equals("tasteReward"))
                {
                    dialogue._tastesReward = dialogue._text;
                }                
                else if (dialogue.Identifier.Equals("commissionIntro"))
                {
                    dialogue._commissionIntro.Add(dialogue._text);
                }
                else if (dialogue.Identifier.Equals("commissionOutro"))
                {
                    dialogue._commissionOutro.Add(dialogue._text);
                }
                else if (dialogue.Identifier.Equals("retryText"))
                {   // Fallback design commission's retry
                    dialogue._fbCommissionRetryText.Add(dialogue._text);
                }
            }
        }
        return true;
    }

    private Dialogue GetClientDialogue(Client client)
    {
        return GetClientDialogue(client.Identifier);
    }

    /// <summary>
    /// ClientID is a position in the clients list, not an identifier.
    /// </summary>
    private Dialogue GetClientDialogue(int ClientID)
    {
        ClientsManager clientsManager = AppModel.Instance.ClientsManager;
        string clientName = clientsManager.GetClients()[ClientID].Identifier;
        return GetClientDialogue(clientName);
    }

    /// <summary>
    /// Searches all dialogues in order by client identifier and returns the first match, or null
    /// when the client has no parsed lines.
    /// </summary>
    private Dialogue GetClientDialogue(string clientName)
    {
        for (int i = 0; i < GetDialogues().Count; i++)
        {
            if (GetDialogues()[i].ClientName == clientName)
            {
                return GetDialogues()[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first trait marked Primary, or null when there is none.
    /// </summary>
    private Trait GetPrimaryTrait(ReadOnlyCollection<Trait> traits)
    {
        foreach (Trait trait in traits)
        {
            if (trait.Primary)
            {
                return trait;
            }
        }
        return null;
    }

    /// <summary>
    /// Throws if the primary trait's name has no entry in _designPhrases; with no primary trait it
    /// returns the empty string.
    /// </summary>
    private string GetBasicDesignPhrase(ReadOnlyCollection<Trait> traits)
    {
        Trait trait = GetPrimaryTrait(traits);
        if (null != trait)
        {
            string tName = trait.Name;
            return _designPhrases[tName];
        }
        return string.Empty;
    }

    /// <summary>
    /// Puts the lowercased names of the request's traits, in _traitOrder order, before the basic
    /// phrase. For example, order ["Bold", "Chic", "Sporty"] with traits Bold and Chic and phrase
    /// "dress" gives "bold chic dress". If none of the ordered traits is present, only "dress" is
    /// returned.
    /// </summary>
    private string GetFullDesignPhrase(ReadOnlyCollection<Trait> traits)
    {
        String designPhrase = GetBasicDesignPhrase(traits);
        string adjective = string.Empty;
        bool first = true;

        TraitsManager traitsManager = AppModel.Instance.TraitsManager;
        foreach (string traitName in _traitOrder)
        {
            Trait currTrait = traitsManager.GetTraitByName(traitName, false);
            if (traits.Contains(currTrait))
            {
                if (first)
                {
                    adjective = traitName.ToLower();
                    first = false;
                }
                else
                {
                    adjective = adjective + " " + traitName.ToLower();
                }
            }
        }
        if (first)
        {
            adjective = designPhrase;
        }
        else
        {
            adjective = adjective + " " + designPhrase;
        }
        return adjective;
    }

    /// <summary>
    /// Returns the client's "introduction" line, or a fixed placeholder when it has none.
    /// </summary>
    public String GetClientIntroduction(Client client)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue == null || string.IsNullOrEmpty(dialogue._clientIntro))
        {
            return "Hi! I'm a character without an introduction at the moment.";
        }
        return dialogue._clientIntro;
    }

    public String GetClientFarewell(Client client)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue == null || string.IsNullOrEmpty(dialogue._clientFarewell))
        {
            return "Bye! I'm a character without a farewell at the moment.";
        }
        return dialogue._clientFarewell;
    }

    /// <summary>
    /// Picks new random intro and outro indexes only when the request differs from the last one, so
    /// repeated calls for the same request return the same line.
    /// </summary>
    private string GetCommissionIntro(CommissionClientRequest request)
    {
        Dialogue dialogue = GetClientDialogue(request.RequestingClient);
        if (dialogue != null && dialogue._commissionIntro.Count > 0)
        {
            // The intro and outro share _lastCommission. The intro call updates it first, so it
            // rolls the outro index for the new request too.
            if (_lastCommission == null || (request != _lastCommission))
            {
                _lastCommission = request;
                _lastCommissionIntroIndex = UnityEngine.Random.Range(0, dialogue._commissionIntro.Count);
                _lastCommissionOutroIndex = UnityEngine.Random.Range(0, dialogue._commissionOutro.Count);
            }
            return dialogue._commissionIntro[_lastCommissionIntroIndex];
        }
        else
        {
            return "The";
        }
    }

    /// <summary>
    /// Reuses the index that GetCommissionIntro chose for the same request, and picks its own index
    /// only when it is called first for a new request.
    /// </summary>
    private string GetCommissionOutro(CommissionClientRequest request)
    {
        Dialogue dialogue = GetClientDialogue(request.RequestingClient);
        if (dialogue != null && dialogue._commissionOutro.Count > 0)
        {
            if (_lastCommission == null || (request != _lastCommission))
            {
                _lastCommission = request;
                _lastCommissionOutroIndex = UnityEngine.Random.Range(0, dialogue._commissionOutro.Count);
            }
            return dialogue._commissionOutro[_lastCommissionOutroIndex];
        }
        else
        {
            return "is great!  Could you make one for me?";
        }
    }

    private string GetGeneralRequestIntro(Client client)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue != null && dialogue._lineIntros.Count > 0 && (!dialogue._lineIntros.Equals((String.Empty))))
        {
            return dialogue._lineIntros[UnityEngine.Random.Range(0, dialogue._lineIntros.Count)];
        }
        else
        {
            return "I need a new";
        }
    }

    /// <summary>
    /// Builds a pool from the "General" lines and from every trait bucket whose trait the request
    /// has, then picks one line at random. A matching "Always" bucket returns one of its lines at
    /// once, and "for the event tonight." is used when the pool ends up empty.
    /// </summary>
    private string GetGeneralRequestOutro(Client client, ReadOnlyCollection<Trait> requestTraits)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue != null && dialogue._lineEndings.Count > 0 && !(dialogue._lineEndings.Equals((String.Empty))))
        {
            List<string> generalLineEndings = new List<string>();
            string[] traitNames = dialogue._lineEndings.Keys.ToArray();
            foreach (string traitName in traitNames)
            {
                List<string> lineEndings = dialogue._lineEndings[traitName];
                if (traitName.Equals("General"))
                {
                    generalLineEndings.AddRange(lineEndings);
                    continue;
                }

                // Only a key with "Always" after its first character takes this branch, e.g.
                // "BoldAlways". That ending is returned at once, ahead of the pooled ones.
                int indexOfAlways = traitName.IndexOf("Always");
                TraitsManager traitsManager = AppModel.Instance.TraitsManager;
                // IndexOf gives -1 for a key without "Always" and 0 for a key that starts with it,
                // and both are treated as plain trait names.
                if (indexOfAlways <= 0)
                {
                    Trait currTrait = traitsManager.GetTraitByName(traitName, false);
                    if (requestTraits.Contains(currTrait))
                    {
                        generalLineEndings.AddRange(lineEndings);
                    }
                }
                else
                {
                    // The trait looked up is the name before "Always".
                    string trimmedTraitName = traitName.Substring(0, indexOfAlways);
                    Trait currTrait = traitsManager.GetTraitByName(trimmedTraitName, false);
                    if (requestTraits.Contains(currTrait))
                    {
                        return lineEndings[UnityEngine.Random.Range(0, lineEndings.Count)];
                    }
                }
            }
            if (generalLineEndings.Count > 0)
            {
                return generalLineEndings[UnityEngine.Random.Range(0, generalLineEndings.Count)];
            }
        }
        return "for the event tonight.";
    }

    private string GetGeneralRequestThanks(Client client)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue != null && dialogue._generalThanks.Count > 0 && (!dialogue._generalThanks.Equals((String.Empty))))
        {
            return dialogue._generalThanks[UnityEngine.Random.Range(0, dialogue._generalThanks.Count)];
        }
        else
        {
            return "Thank you so much for the new";
        }
    }

    private string CreateComissionBlurb(CommissionClientRequest request)
    {
        String retStr = GetCommissionIntro(request);

        string commissionOutro = GetCommissionOutro(request);

        string designName = request.SpecificDesign.Name;
         
        // Append 'n' before the trait if the prefix word ends in 'a' and the trait begins with a vowel
        int indexOfLastCharInPrefixWord = retStr.Length;
        // An empty intro skips the article check.
        if (indexOfLastCharInPrefixWord > 0)
        {
            char lastCharPrefixWord = retStr[indexOfLastCharInPrefixWord - 1];
            if (lastCharPrefixWord == 'a')
            {
                char firstCharInDesignName = designName[0];
                string vowels = "aeiouAEIOU";
                if (vowels.Contains(firstCharInDesignName))
                {
                    retStr += "n";
                }
            }
        }

        // We need to lowercase the design name used in this sentence
        designName = designName.ToLower();

        char firstCharInOutro = commissionOutro[0];
        // An outro that starts with one of these punctuation marks is attached without a space.
        string noSpaceChars = "!\"%'(),-./:;?[\\]{}";
        if (noSpaceChars.Contains(firstCharInOutro))
        {
            return retStr + " " + designName + commissionOutro;
        }
        else
        {
            return retStr + " " + designName + " " + commissionOutro;
        }
    }

    /// <summary>
    /// Commission requests go to CreateComissionBlurb. Other requests are built from the intro, the
    /// full design phrase and the outro, joined by spaces. The client must have parsed lines,
    /// because its Dialogue is read for the question flag.
    /// </summary>
    public string CreateBlurb(Client client, ClientRequest request)
    {
        if (request is CommissionClientRequest)
        {
            return CreateComissionBlurb((CommissionClientRequest)request);
        }
        else
        {
            Dialogue dialogue = GetClientDialogue(client);
            string retStr = GetGeneralRequestIntro(client);
            string designPhrase = GetFullDesignPhrase(request.GetDesignTraits());
            string lineEnding = GetGeneralRequestOutro(client, request.GetDesignTraits());

            string blurb;
            if (lineEnding.Length > 0)
            {
                blurb = retStr + " " + designPhrase + " " + lineEnding;
            }
            else
            {
                blurb = retStr + " " + designPhrase;
            }

            int indexOfLastCharInBlurb = blurb.Length;
            bool isQuestion = false;
            if (dialogue._lineIntroIsQuestion.ContainsKey(retStr))
            {
                isQuestion = dialogue._lineIntroIsQuestion[retStr];
            }
            // When the chosen intro was marked as a question, a final full stop becomes "?",
            // otherwise "?" is appended, so "Could you make me a bold dress for the event
            // tonight." ends in "tonight?".
            if (isQuestion)
            {
                if (blurb[indexOfLastCharInBlurb - 1] == '.')
                {
                    char[] bArray = blurb.ToCharArray();
                    bArray[indexOfLastCharInBlurb - 1] = '?';
                    blurb = new string(bArray);
                }
                else
                {
                    blurb = blurb + "?";
                }
            }
            return blurb;
        }
    }

    /// <summary>
    /// Returns null when the client has no parsed lines. Otherwise it returns the thanks line, the
    /// basic phrase of the model's primary trait and "!", so "Thank you so much for the new" with
    /// "dress" gives "Thank you so much for the new dress!".
    /// </summary>
    public string CreateThanks(Client client, DesignedClothesItem design)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue == null)
        {
            return null;
        }

        string retStr = GetGeneralRequestThanks(client);
        string phr1 = GetBasicDesignPhrase(design.Model.GetModelTraits());
        return retStr + " " + phr1 + "!";
    }

    public string CreateThanks(Client client, Trait trait)
    {
        Dialogue dialogue = GetClientDialogue(client);
        if (dialogue._tasteThanks != null && dialogue._tasteThanks.ContainsKey(trait.Name))
        {
            return dialogue._tasteThanks[trait.Name];
        }
        else
        {
            return "I love " + trait.Name.ToLower() + "!";
        }
    }

    /// <summary>
    /// Returns the last "tasteReward" line parsed for the client, or null if it had none.
    /// </summary>
    public String CreateThanksAllTraits(Client client)
    {
        Dialogue dialogue = GetClientDialogue(client);
        return dialogue._tastesReward;
    }

    #endregion
}
