/*
 * Declares the events the other-games loader raises through GEvents, each marked as not needing a
 * handler. In the provider, a server refresh raises GamesCanBeProcessed. A processing run raises
 * StartLoading, then GamesDataLoaded with entries that have no icons yet, then one GameIconLoaded
 * per downloaded icon, then FinishInitializeData and FinishLoading.
 */
using UnityEngine;
using System.Collections.Generic;
using Tornevio;

public static class OtherGamesEvents2
{
    #region Events

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class StartLoading : GEvents.ActionEvent<OtherGamesEvents2.StartLoading> { }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class FinishLoading : GEvents.ActionEvent<OtherGamesEvents2.FinishLoading> { }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class GamesDataLoaded : GEvents.ActionEvent<OtherGamesEvents2.GamesDataLoaded>
    {
        /// <summary>
        /// These are the same entry objects whose Texture fields are filled in as each
        /// GameIconLoaded follows.
        /// </summary>
        public List<OtherGamesDataProvider2.GameEntry> GameEntries;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class GameIconLoaded : GEvents.ActionEvent<OtherGamesEvents2.GameIconLoaded>
    {
        public string Uid;
        public Texture2D TextureIcon;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class FinishInitializeData : GEvents.ActionEvent<OtherGamesEvents2.FinishInitializeData>
    {
        public List<OtherGamesDataProvider2.GameEntry> GameEntries;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class GamesCanBeProcessed : GEvents.ActionEvent<OtherGamesEvents2.GamesCanBeProcessed>
    { }

    #endregion
}
