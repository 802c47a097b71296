/*
 * Sets up one quest map node inside a quest details popup. Init looks up the quest's entity
 * template and picks which root objects to show, based on whether the popup is a campaign and
 * whether the quest's "Locked" requirement passes. For a visible node, SetupHeaders fills the
 * header and lays out one of three descriptions: a geo header, a task list or a combat summary
 * with enemy power and food cost. GetCombatPower adds up power from temporary stat records built
 * for each defender. Init must run before SetupTask, because Init deactivates every task container
 * that SetupTask later turns on.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class QuestMapNode : MonoBehaviour
{
   /// <summary>
   /// Local Y positions for HeaderRoot. TOP_ROOT is used when an enemy power line is shown, and
   /// MIDDLE_ROOT when only the geo header is shown.
   /// </summary>
   private const float TOP_ROOT = 90f;
   private const float MIDDLE_ROOT = 61f;
   private const float BOTTOM_ROOT = 32f;
   /// <summary>
   /// In the task layout the header sits at HEADER_BANNER_HEIGHT plus one TASK_BANNER_HEIGHT per
   /// requirement. For example, two requirements give 30 + 28 × 2 = 86.
   /// </summary>
   private const float HEADER_BANNER_HEIGHT = 30f;
   private const float TASK_BANNER_HEIGHT = 28f;

   public GameObject   DescriptionRoot;
   public GameObject   HeaderRoot;
   public GameObject   SubHeader1Root;
   public GameObject   SubHeader2Root;
   public GameObject   TaskRoot;
   public GameObject   CampaignRoot;
   public GameObject   QuestRoot;
   public GameObject   LockedNodeRoot;
   public GameObject   CompleteNodeRoot;
   public GameObject   ActiveCampaignNodeRoot;
   public UILabel      HeaderLabel;
   public UILabel      SubHeader1Label;
   public UILabel      SubHeader2Label;
   public GameObject   FoodCostRootGO;
   public UILabel      FoodCostLabel;
   public UILabel      FoodCostTitleLabel;
   public UISprite[]   CheckSprites;
   public UISprite[]   XSprites;
   public UISprite     FooterPointer;
   public UILabel[]    TaskLabels;
   public GameObject[] TaskContainers;


   /// <summary>
   /// Set by Init and read by SetupHeaders.
   /// </summary>
   protected QuestDetailsPopup  Parent;
   protected GameObject         IconRoot;
   protected QuestComponent     questComponent;
   protected string             questEtId;


	public void Init( string entityTemplateId, QuestDetailsPopup parent )
	{
		Parent = parent;
      questEtId = entityTemplateId;

      // Starts with every task row hidden; SetupTask turns on only the rows it is given.
      foreach( var obj in TaskContainers )
         obj.SetActive( false );

      var mapNode = ServiceLocator.EntityTemplates.getEntityTemplateByName( entityTemplateId, false );
      questComponent = mapNode.GetComponent<QuestComponent>();

      if( parent.IsCampaign )
      {
         CampaignRoot.SetActive( true );
         var requirements = questComponent.Requirements;
         // A failed "Locked" check shows no description. The node shows as complete if the
         // player's "<id>_completions" counter is above zero, and as locked otherwise.
         if( !requirements.Check( "Locked" ).Success )// Locked
         {
            DescriptionRoot.SetActive( false );
            if( GameState.Player.GetCounterValue( entityTemplateId + "_completions" ) > 0 )
               CompleteNodeRoot.SetActive( true );
            else
               LockedNodeRoot.SetActive(true);
         }
         else
         {
            // Only an unlocked campaign node gets headers and the active campaign visuals.
            SetupHeaders();
            ActiveCampaignNodeRoot.SetActive( true );
         }
      }
      else
      {
         SetupHeaders();
         QuestRoot.SetActive( true );
      }
	}
	
	
   protected void SetupHeaders()
   {
      // Header
      if( JB.HasKey( questEtId + "_mapheader", "Quests" ) )
      {
         // An explicit localized map header in the "Quests" table takes priority over the mission
         // progress text.
         HeaderLabel.text = JB.Loc( questEtId + "_mapheader", "Quests" );
      }
      else if( !string.IsNullOrEmpty(questComponent.Mission) )
      {
         var mission = ServiceLocator.EntityTemplates.getEntityTemplateByName( questComponent.Mission, false ).GetComponent<MissionComponent>();

         // Finds the quest's position in its mission. A quest at index 2 of a five-quest mission
         // shows "3" of "5".
         var progressIndex = -1;
         for( var i = 0; i < mission.Quests.Length; i++ )
         {
            if( mission.Quests[i] == questEtId )
            {
               progressIndex = i;
               break;
            }
         }

         // If the quest is not in the mission, the method returns early, so the description stays
         // at alpha 0 and the footer stays at its earlier position.
         if( progressIndex < 0 )
         {
            GameLog.warn( "Mission/quest mismatch" );
            return;
         }
            
         HeaderLabel.text = JB.LocWithParams( "quest_progress_label", Hash.Create
         (
            "first", (progressIndex+1).ToString(),
            "second", mission.Quests.Length.ToString()
         ));
      }
      else
      {
         // Hides the header when there is no text for it. The task branch below reads
         // HeaderRoot.activeSelf to decide whether to show the footer pointer.
         HeaderRoot.SetActive( false );
      }

      // Hide any footer pointer if we have tasks or progress requirements.
      if( TaskRoot.activeSelf )
         FooterPointer.gameObject.SetActive( false );

      // Initial placement of elements
      DescriptionRoot.GetComponent<UIPanel>().alpha = 0f;
      // By default the description is invisible and the footer sits at Y 19; only the branches
      // below make them visible.
      FooterPointer.gameObject.transform.setLocalY( 19f );

      // Geo Header (acts as reqs and progress)
      var geoHeaderKey = questEtId + "_geo";
      if( JB.HasKey( geoHeaderKey, "Quests" ) )
      {
         DescriptionRoot.GetComponent<UIPanel>().alpha = 1f;
         FooterPointer.alpha = 1f;
         HeaderRoot.transform.setLocalY( MIDDLE_ROOT );
         SubHeader2Label.text = JB.Loc( geoHeaderKey, "Quests" );

         // -1 marks "no combat data". Only values above zero are shown.
         var foodCombatCost = -1;
         var attackPower = -1;
         // Only the first requirement is checked to decide whether the node is a combat node.
         if( questComponent.QuestTasks.Requirements[0].Type == "CombatRequirement" )
         {
            var req = questComponent.QuestTasks.Requirements[0];
            var etCbtReq = ServiceLocator.EntityTemplates.getEntityTemplateByName( req.CounterName, false );
            if( etCbtReq != null )
            {
               var cbcReq = etCbtReq.GetComponent<CombatComponent>();
               if( cbcReq != null )
               {
                  foodCombatCost = cbcReq.FoodRequired;
                  attackPower = GetCombatPower( cbcReq );
               }
            }
         }

         if( foodCombatCost > 0 )
         {
            FoodCostRootGO.SetActive( true );
            FoodCostLabel.text = foodCombatCost.ToString("N0");
            // Moves the footer pointer down to make room for the food cost row.
            FooterPointer.gameObject.transform.setLocalY( -10f );
         }
         else
         {
            FoodCostRootGO.SetActive( false );
         }

         if( attackPower > 0 )
         {
            SubHeader1Root.SetActive( true );
            SubHeader1Label.text = JB.Loc( "node_power" ) + attackPower.ToString();
            // With the power line visible, the header moves up to TOP_ROOT instead of staying at
            // MIDDLE_ROOT.
            HeaderRoot.transform.setLocalY( TOP_ROOT );
         }
         else
         {
            SubHeader1Root.SetActive( false );
         }
      }
      // Tasks and/or Geo Header (acts as reqs and progress)
      else if( questComponent.QuestTasks.Requirements[0].Type != "CombatRequirement" )
      {
         // This branch handles non-combat first requirements. The header height grows with the
         // number of requirements, and the footer sits lower (15) for several tasks than for one
         // (44).
         HeaderRoot.transform.setLocalY( HEADER_BANNER_HEIGHT + TASK_BANNER_HEIGHT * questComponent.QuestTasks.Requirements.Length );
         if( questComponent.QuestTasks.Requirements.Length > 1 )
            FooterPointer.gameObject.transform.setLocalY( 15f );
         else
            FooterPointer.gameObject.transform.setLocalY( 44f );

         DescriptionRoot.GetComponent<UIPanel>().alpha = 1f;

         // The footer pointer is revealed only if a header was actually shown.
         if( HeaderRoot.activeSelf )
            FooterPointer.alpha = 1f;
         
         SubHeader1Root.SetActive( false );
         SubHeader2Root.SetActive( false );
         FoodCostRootGO.SetActive( false );
      }
      else
      {
         // Combat node with no geo header. If the target template or its CombatComponent is
         // missing, the method returns and the description stays at alpha 0.
         var req = questComponent.QuestTasks.Requirements[0];
         var entity = ServiceLocator.EntityTemplates.getEntityTemplateByName( req.CounterName, false );
         if( entity == null )
            return;
         
         var combatComp = entity.GetComponent<CombatComponent>();
         if( combatComp == null )
            return;

         var power = GetCombatPower( combatComp );
         SubHeader1Label.text = JB.Loc( "node_power" ) + power.ToString();
         // The defender count includes only heroes; DefenseUnits are not counted.
         SubHeader2Label.text = JB.Loc( "node_defender" ) + combatComp.DefenseHeroes.Count.ToString();

         if( combatComp.FoodRequired > 0 )
         {
            FoodCostRootGO.SetActive( true );
            FoodCostTitleLabel.text = JB.Loc( "node_cost" );
            FoodCostLabel.text = combatComp.FoodRequired.ToString("N0");
            FooterPointer.gameObject.transform.setLocalY( -10f );
         }
         else
         {
            FoodCostRootGO.SetActive( false );
         }

         DescriptionRoot.GetComponent<UIPanel>().alpha = 1f;
         FooterPointer.alpha = 1f;
      }
   }
   
   
   /// <summary>
   /// Adds up enemy power. Each defending hero gets a temporary stats record at evolve level 1,
   /// with no equipment and no traits, and with XP equal to the amount needed for its level. That
   /// record is synced with the combat config before its power is read. Units get a bare temporary
   /// record with no XP or sync. Hero names go through Util.ParseTarget, while unit names are
   /// looked up as they are. Only units are skipped when they have no StatisticsComponent.
   /// </summary>
   private int GetCombatPower( CombatComponent combatComp )
   {
      var enemyHeroes = combatComp.DefenseHeroes;
      var power = 0;
      for( var i = 0; i < enemyHeroes.Count; i++ )
      {
         var entityPersistentData = new EntityPersistentData();
         var owner = enemyHeroes[i];
         var containerEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName( Util.ParseTarget(owner.Name), false );
         StatisticsComponent statsComp = containerEntityTemplate.GetComponent<StatisticsComponent>();
         entityPersistentData.Stats = new StatisticsData();
         entityPersistentData.Stats.isTemp = true;
         entityPersistentData.Stats.CurrentEquipment = new List<string>();
         entityPersistentData.Stats.EvolveLevel = 1;
         entityPersistentData.Stats.XP = ServiceLocator.GrowthCurveManager.GetXpRequiredForHeroLevel( owner.Level );
         entityPersistentData.Stats.Traits = new Dictionary<string, int>();
         entityPersistentData.Stats.SyncWithCombatConfig( owner, statsComp );

         // Each power value is truncated to an int before it is added. For example, 10.7 and 10.7
         // add up to 20, not 21.
         power += (int)statsComp.GetPower( entityPersistentData );
      }

      var enemyUnits = combatComp.DefenseUnits;
      for( var i = 0; i < enemyUnits.Count; i++ )
      {
         var owner = enemyUnits[i];
         var containerEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName( owner.Name, false );
         StatisticsComponent statsComp = containerEntityTemplate.GetComponent<StatisticsComponent>();
         if( statsComp != null )
         {
            var entityPersistentData = new EntityPersistentData();
            entityPersistentData.Stats = new StatisticsData();
            entityPersistentData.Stats.isTemp = true;
            entityPersistentData.Stats.CurrentEquipment = new List<string>();
            power += (int)statsComp.GetPower( entityPersistentData );
         }
      }

      return power;
   }

  
   /// <summary>
   /// Shows task row `index` with its label and a check if it is done, or an X if not. The index
   /// must be valid for TaskContainers, TaskLabels, CheckSprites and XSprites.
   /// </summary>
   public void SetupTask( int index, string label, bool isDone )
	{

      TaskRoot.SetActive( true );
      TaskContainers[index].SetActive( true );
      // The footer pointer is hidden whenever any task is shown, whether this runs before or after
      // SetupHeaders.
      FooterPointer.gameObject.SetActive( false );
      
      TaskLabels[index].text = label;

      if( isDone )
      {
         CheckSprites[index].gameObject.SetActive( true );
         XSprites[index].gameObject.SetActive( false );
      }
      else
      {
         CheckSprites[index].gameObject.SetActive( false );
         XSprites[index].gameObject.SetActive( true );
      }
	}
}
