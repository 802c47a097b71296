using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestCollectionManager
{
    public QuestCollectionManager ()
    {
    }

    /// <summary>
    /// Maximum number of repeatable quests a player can have at any given point in time. This
    /// is determined based on the MasterTuning file tables. Thus if a bunch of new repeat quests
    /// are added or if new player levels with different numbers of max repeat quests are added
    /// to the game at some point in the future modify the MasterTuning file only NOT this class
    /// to get the desired new behavior
    /// </summary>
    public int MaxConcurrentQuests
    {
        get{
            int level = GameState.Player.Level;
            // Cached per level: the tuning table is scanned again only when the level changes.
            if(level == _lastPlayerLevel)
            {
                return _maxConcurrentQuests;
            }
            else
            {
                // What is the max num concurrent repeat quests for this level?
                int numConcurrentRepeatableQuests = 0;
                var maxRepeatQuestsPerLevel = MasterTuningComponent.Instance.MaxRepeatQuestsPerLevel;

                if(maxRepeatQuestsPerLevel != null)
                {
                    _lastPlayerLevel = level;
                    foreach(MaxRepeatQuestsPerLevelElement element in maxRepeatQuestsPerLevel)
                    {
                        // Check for equality or less than because some levels may specify the max yet not have elements in them(yet as
                        // of this writing iirc)
                        if(level >= element.Level && numConcurrentRepeatableQuests < element.MaxRepeatQuests)
                        {
                            numConcurrentRepeatableQuests = element.MaxRepeatQuests;
                            _maxConcurrentQuests = numConcurrentRepeatableQuests;
                        }
                    }
                }

                // When no entry applies, or the table is null, the result is the previous cached
                // value, which is -1 if nothing was ever set.
                return _maxConcurrentQuests;
            }
        }
    }

    public List<QuestCollectionComponent> GetAvailableQuestCollections ()
    {
        // Only collections passing the "Visible" requirement are returned, so every caller below
        // works on visible collections only.
        List<GameObject> collections = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("questcollection");
        List<QuestCollectionComponent> filteredQuestCollections = new List<QuestCollectionComponent>();
        foreach (GameObject go in collections) {

            if (go.HasComponent<QuestCollectionComponent> ()) {
                QuestCollectionComponent questCollection = go.GetComponent<QuestCollectionComponent> ();
                if (questCollection.Requirements.Check ("Visible").Success) {
                    filteredQuestCollections.Add (questCollection);
                }
            }
        }
        return filteredQuestCollections;
    }

    public bool ContainsQuest(string questEtID)
    {
        List<QuestCollectionComponent> questCollections = GetAvailableQuestCollections();
        if(questCollections != null){
            foreach(QuestCollectionComponent element in questCollections)
            {
                bool doesCollectionContainquest = element.ContainsQuest(questEtID);
                if(doesCollectionContainquest)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public int CoolDownForQuestEtID(string questEtID){
        List<QuestCollectionComponent> questCollections = GetAvailableQuestCollections();
        // -1 means no cooldown was found. The first collection returning more than -1 wins, so
        // collection order decides when several hold the quest.
        int coolDown = -1;
        if(questCollections != null){
            foreach(QuestCollectionComponent element in questCollections)
            {
                coolDown = element.CoolDownInSeconds(questEtID);
                if(coolDown > -1)
                {
                    break;
                }
            }
        }

        if(coolDown == -1)
        {
            GameLog.debug("QuestCollectionManager:CoolDownForQuestEtID - No cool down available for: " + questEtID);
        }

        return coolDown;
    }

    /// <summary>
    /// Returns the ETID for a random quest
    /// </summary>
    /// <returns>The quest et I.</returns>
    public string RandomQuestEtID()
    {
        QuestCollectionComponent questCollection = RandomQuestCollection();
        string questEtID = null;
        if(questCollection != null)
        {
            // Range with int bounds excludes the max, so the index stays within RepeatQuests. An
            // empty RepeatQuests makes ElementAt throw.
            int randomIndex = UnityEngine.Random.Range(0,questCollection.RepeatQuests.Count);
            questEtID = questCollection.RepeatQuests.ElementAt(randomIndex).Name;
        }

        if(questEtID == null)
        {
            GameLog.debug("QuestCollectionManager:RandomQuestEtID - questEtID == null");
        }

        return questEtID;
    }

    /// <summary>
    /// When no collection is available, the ETID is null and no quest is returned.
    /// </summary>
    public QuestComponent RandomQuest()
    {
        string questEtID = RandomQuestEtID();
        GameObject questTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(questEtID,false);
        if(questTemplate == null)
        {
            return null;
        }
        return questTemplate.GetComponent<QuestComponent>();
    }

    /// <summary>
    /// Returns a random quest collection each time invoked.
    /// </summary>
    /// <returns>The quest collection.</returns>
    private QuestCollectionComponent RandomQuestCollection()
    {
        List<QuestCollectionComponent> questCollections = GetAvailableQuestCollections();
        QuestCollectionComponent questCollection = null;
        if(questCollections.Count > 0)
        {
            // The upper bound is exclusive, so any index from 0 to Count-1 is valid.
            int randomIndex = UnityEngine.Random.Range(0,questCollections.Count);
            questCollection = questCollections[randomIndex];
        }
        return questCollection;
    }

    /// <summary>
    /// -1 never matches a real level, so the first read always computes the value.
    /// </summary>
    private int _lastPlayerLevel = -1;
    private int _maxConcurrentQuests = -1;

}
