/*
 * Turn tuning data: a list of tuning ranges, one per tuningRange XML element, which starts empty.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

namespace Rules
{
    public class TurnTuning : BaseTuning
    {
        [System.Xml.Serialization.XmlElement("tuningRange")]
        public List<TuningRange> turnTunings = new List<TuningRange>();
    }
}
