/*
 * Maps a component type to the interaction type that handles it, using one static dictionary
 * shared by all callers. GetInteraction builds the table lazily on first use, or GenerateRegistry
 * can build it eagerly. Lookups match the exact type, so a subclass of a registered component is
 * not found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InteractionRegistry
{
    static Dictionary<Type, Type> m_Registry;

    public InteractionRegistry()
    {

    }

    public static void GenerateRegistry()
    {
        // A new dictionary is created on each call, so calling this again rebuilds the table
        // instead of throwing on a duplicate Add.
        m_Registry = new Dictionary<Type, Type>();

        m_Registry.Add(typeof(BaseComponent), typeof(BaseInteraction));
        m_Registry.Add(typeof(BuildingEnergyComponent), typeof(BuildingEnergyInteraction));
        m_Registry.Add(typeof(CauldronComponent), typeof(CauldronInteraction));
        m_Registry.Add(typeof(DefensiveComponent), typeof(DefensiveInteraction));
        m_Registry.Add(typeof(ExcavateComponent), typeof(ExcavateInteraction));
        m_Registry.Add(typeof(ForgeComponent), typeof(ForgeInteraction));
        m_Registry.Add(typeof(HarvestComponent), typeof(HarvestInteraction));
        m_Registry.Add(typeof(HospitalComponent), typeof(HospitalInteraction));
        m_Registry.Add(typeof(InfoComponent), typeof(InfoInteraction));
        m_Registry.Add(typeof(GuildManagementComponent), typeof(GuildManagementInteraction));
        m_Registry.Add(typeof(ProcessingComponent), typeof(ProcessingInteraction));
        m_Registry.Add(typeof(PvpCraftingComponent), typeof(PvpCraftingInteraction));
        m_Registry.Add(typeof(ResearchContainerComponent), typeof(ResearchContainerInteraction));
        m_Registry.Add(typeof(RecruitmentComponent), typeof(RecruitmentInteraction));
        m_Registry.Add(typeof(RigComponent), typeof(RigInteraction));
        m_Registry.Add(typeof(StorageComponent), typeof(StorageInteraction));
        m_Registry.Add(typeof(UpgradeComponent), typeof(UpgradeInteraction));
        m_Registry.Add(typeof(HeroTrainComponent), typeof(TrainingInteraction));
    }

    /// <summary>
    /// Returns null for an unregistered type. A null componentType makes ContainsKey throw
    /// ArgumentNullException.
    /// </summary>
    public static Type GetInteraction(Type componentType)
    {
        if(m_Registry == null)
        {
            GenerateRegistry();
        }

        if (m_Registry.ContainsKey(componentType))
        {
            return m_Registry[componentType];
        }
        else
        {
            return null;
        }

    }
}
