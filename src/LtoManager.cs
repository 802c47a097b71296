/*
 * Chooses the current limited-time offer and runs its purchase. PrioritizeAndPickLTO keeps the
 * player's last offered LTO while its "Purchase" requirements pass; otherwise it picks, among
 * "lto"-tagged offers whose "Qualify" requirements pass, the one with the highest
 * SurfacingPriority. BeginPurchaseLTO stores a callback and starts an IAP purchase. On success,
 * OnPurchaseResults clears the offer, records stats and a counter, invokes the callback and picks
 * again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class LtoManager
{
	public LimitedTimeOfferComponent CurrentOffer = null;
	public Callback m_PurchaseCallback = null;

	public LtoManager() {}

	public void Initialize()
	{
		PrioritizeAndPickLTO();
	}

	public void PrioritizeAndPickLTO()
	{
		// CurrentOffer is not cleared first. A previously chosen offer therefore stays when the
		// last-offered one fails its check.
		if (!String.IsNullOrEmpty(GameState.Player.LastLTOOffered))
		{
			GameObject ltoObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(GameState.Player.LastLTOOffered);
			if(ltoObject != null)
			{
				LimitedTimeOfferComponent ltoc = ltoObject.GetComponent<LimitedTimeOfferComponent>();
				// Uses UnityEngine.Object's bool conversion, so a missing or destroyed component
				// counts as false.
				if(ltoc && ltoc.Requirements.Check("Purchase").Success)
				{
					CurrentOffer = ltoc;
				}
			}

		}

		if (CurrentOffer == null)
		{
			List<LimitedTimeOfferComponent> qualifiedOffers = new List<LimitedTimeOfferComponent>();

			List<GameObject> ltos = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("lto");
			foreach(GameObject ltoobj in ltos)
			{
				LimitedTimeOfferComponent ltoc = ltoobj.GetComponent<LimitedTimeOfferComponent>();
				if(ltoc != null && ltoc.Requirements.Check("Qualify").Success)
				{
					qualifiedOffers.Add(ltoc);
				}
			}

			if(qualifiedOffers.Count > 0)
			{
				// Sorts in descending order: priorities 5, 9 and 2 put 9 first. List.Sort is not
				// stable, so the winner among ties is not fixed.
				qualifiedOffers.Sort(delegate(LimitedTimeOfferComponent a, LimitedTimeOfferComponent b)
				{
					return b.SurfacingPriority.CompareTo(a.SurfacingPriority);	
				});

				CurrentOffer = qualifiedOffers[0];
			}
		}
	}

	public void RecordLTOOffered(LimitedTimeOfferComponent ltoc)
	{
		string id = ltoc.GetEntityTemplateId();

		// Only the first offer of each id is counted and sent to the server. The time is stored as
		// gameTime in seconds.
		if (!GameState.Player.LtoOfferHistory.ContainsKey(id))
		{
			ServiceLocator.Stats.Count("lto", "offered", id);
			GameState.Player.LtoOfferHistory[id] = ServiceLocator.time.gameTime / 1000d;
			RecordLTOViewTransaction transaction = new RecordLTOViewTransaction(id);
			transaction.queue();
		}
	}
		
	public void BeginPurchaseLTO(LimitedTimeOfferComponent ltoc, string source, string sourceId, Callback callback)
	{
		// The callback is stored before the CanBePurchased check, so it is replaced even when the
		// purchase is refused.
		m_PurchaseCallback = callback;
		if (!ltoc.CanBePurchased)
		{
			GameLog.warn("LTO Cannot be purchased!");
			return;
		}

		ServiceLocator.IAP.BeginPurchase(ltoc.IAP, source, sourceId, OnPurchaseResults, null, ltoc.GetEntityTemplateId());
	}

	public void OnPurchaseResults(IPurchaseResult result)
	{
		if (result.Successful)
		{
			CurrentOffer = null;
			// The stats call and the counter read LastLTOOffered before it is cleared on the next
			// line.
			ServiceLocator.Stats.Count("lto", "purchased", GameState.Player.LastLTOOffered);		
			GameState.Player.incrementCounter("lto_purchased_" + GameState.Player.LastLTOOffered);
			GameState.Player.LastLTOOffered = null;
			m_PurchaseCallback();
			PrioritizeAndPickLTO();
		}
		else
		{
			GameLog.warn("FAILED TO PURCHASE LTO");
		}
	}

}
