/*
 * Named resource read from a challengeData XML root, holding a ChallengeTracks that starts empty.
 */
using UnityEngine;
using JsonFx.Json;

namespace Rules
{
    [System.Xml.Serialization.XmlRoot("challengeData")]
    public class ChallengeData : NamedResource
    {
        public ChallengeTracks challengeTracks = new ChallengeTracks();
    }

}
