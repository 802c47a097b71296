/*
 * Holds the player's inventory as InventoryItem entries keyed by resource template name, filled
 * from a server list of item dictionaries. Each entry is parsed through EntityPersistentData to
 * get its name and quantity. CanApply uses the resource template's tags to decide whether a
 * consumable can be used on a slot.
 */
using System.Collections.Generic;

public class Inventory
{
    public Dictionary<string, InventoryItem> Values;

    public Inventory()
    {
        Values = new Dictionary<string, InventoryItem>();
    }

    public void loadFromServerData(List<object> data)
    {
        GameLog.info("Loading inventory from server data");
        if(data != null)
        {
            GameLog.info("Inventory data length: "+data.Count);

            // A later entry with the same resource name overwrites an earlier one. Existing Values
            // are not cleared first, and a null list leaves them unchanged.
            for ( int i=0; i<data.Count; i++)
            {
                var inventoryItem = data[i] as Dictionary<string, object>;
                var inv = new InventoryItem();
                inv.loadFromServerData(inventoryItem);
                this.Values[inv.Resource] = inv;
            }
        }
    }
}

public class InventoryItem
{
    //the internal name of the resource
    public string Resource;
    public double Quantity;
    public System.Collections.Generic.Dictionary<string, object> PersistentData;

    public InventoryItem()
    {
    }

    /// <summary>
    /// The data must contain the InstanceId, Name and PersistentData keys. Name becomes Resource,
    /// and Quantity is read from the parsed persistent data.
    /// </summary>
    public virtual void loadFromServerData(Dictionary<string, object> data)
    {
        EntityPersistentData persistentData = new EntityPersistentData();
        persistentData.EntityId = data["InstanceId"].ToString();
        persistentData.EntityTemplateId = data["Name"].ToString();
        persistentData.Load(data["PersistentData"] as Dictionary<string, object>);

        this.Resource = persistentData.EntityTemplateId;
        this.Quantity = persistentData.Resource.quantity;
    }

    /// <summary>
    /// A consumable tagged heal applies only to a living, damaged slot (CurrentHp above 0 and not
    /// equal to MaxHp), and one tagged revive applies only at 0 HP or below. An item tagged both is
    /// judged by the heal rule alone. Any other resource returns false.
    /// </summary>
    public bool CanApply(Slot slot)
    {
        var resourceEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.Resource, false);
            var resourceTags = resourceEntity.GetComponent<JuiceboxGameObjectComponent>().Tags;

        if(resourceTags.Contains("consumable"))
        {
            if(resourceTags.Contains("heal"))
            {
                if(slot.CurrentHp > 0 && slot.CurrentHp != slot.MaxHp)
                {
                    return true;
                }
                return false;
            }

            if(resourceTags.Contains("revive"))
            {
                if(slot.CurrentHp <= 0)
                {
                    return true;
                }
                return false;
            }
        }

        return false;
    }
}
