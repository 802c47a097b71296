/*
 * Callback handing over the recommended guilds, as digests, once they load.
 */
using System.Collections.Generic;

/// <summary>
/// Callback handing over the recommended guilds, as digests, once they load.
/// </summary>
public delegate void GuildRecommendationsLoadedHandler(List<GuildDigest> guilds);
