/*
 * Holds twelve inspector-set flags, one per tutorial or gift, and has no behaviour of its own;
 * Start and Update are empty, so any effect comes from code that reads these fields.
 */
using UnityEngine;

public class TutorialHandler : MonoBehaviour
{
    public bool StandardCat;
    public bool FatCat;
    public bool ClusterCat;
    public bool KamikazeCat;
    public bool SamuraiCat;
    public bool Zoom;
    public bool GiftPowerupExtraCat;
    public bool GiftPowerupAirstrike;
    public bool GiftPowerupFat;
    public bool PowerupExtraCat;
    public bool PowerupAirstrike;
    public bool PowerupFat;
    
    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
}
