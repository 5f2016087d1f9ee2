using UnityEngine;

public partial class VersusEndLevelGUI
{
    public partial class PlayerScore
    {
        public GameObject parent;
    }

    public GameObject coopParent;
    public GameObject loseParent;
    public GameObject winParent;
    public GameObject versusParent;
    public GameObject BackButton;
    public GameObject AgainButton;
}
