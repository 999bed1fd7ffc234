/*
 * Shows four resource amounts in the UI. On Start it looks up labels and icon sprites by fixed
 * scene names, writes each amount as text, and turns off an icon when its amount is zero and
 * HideZeros is set. The amounts are read only once, so later changes to the fields never reach the
 * labels.
 */
using UnityEngine;

public class ResourceControl : MonoBehaviour
{
    public int Titanite;
    public int Uranium;
    public int Credits;
	public int Crystals;

    public bool HideZeros;

    private UISprite _titaniteSprite;
    private UILabel _titaniteLabel;

    private UISprite _uraniumSprite;
    private UILabel _uraniumeLabel;

    

    private UISprite _creditsSprite;
    private UILabel _creditsLabel;

    private UISprite _crystalsSprite;
    private UILabel _crystalsLabel;

	void Start()
    {
        // GameObject.Find only sees active objects with the exact name, so all eight named objects
        // must be present and active here, or the chained GetComponent throws.
        _titaniteLabel = GameObject.Find("TitaniteLabel").GetComponent<UILabel>();
        _titaniteLabel.text = Titanite.ToString();

        _uraniumeLabel = GameObject.Find("UraniumLabel").GetComponent<UILabel>();
        _uraniumeLabel.text = Uranium.ToString();

        _creditsLabel = GameObject.Find("CreditsLabel").GetComponent<UILabel>();
        _creditsLabel.text = Credits.ToString();

        _crystalsLabel = GameObject.Find("CrystalsLabel").GetComponent<UILabel>();
        _crystalsLabel.text = Crystals.ToString();

        _titaniteSprite = GameObject.Find("TitaniteSprite").GetComponent<UISprite>();
        // Example: Titanite 0 with HideZeros true turns the icon off, while the label still reads
        // 0.
        _titaniteSprite.enabled = !(Titanite == 0 && HideZeros);

        _uraniumSprite = GameObject.Find("UraniumSprite").GetComponent<UISprite>();
        _uraniumSprite.enabled = !(Uranium == 0 && HideZeros);

        _creditsSprite = GameObject.Find("CreditsSprite").GetComponent<UISprite>();
        _creditsSprite.enabled = !(Credits == 0 && HideZeros);

        _crystalsSprite = GameObject.Find("CrystalsSprite").GetComponent<UISprite>();
        _crystalsSprite.enabled = !(Crystals == 0 && HideZeros);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
