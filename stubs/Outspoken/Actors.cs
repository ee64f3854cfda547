// Stand-in for Demigiant's Outspoken (DG.Outspoken): the actors of a dialogue project.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Outspoken
{
    public enum MoodType
    {
        SERIOUS,
        HAPPY
    }

    [Serializable]
    public class ActorPortrait
    {
        public MoodType mood;
        public Sprite sprite;
    }

    [Serializable]
    public class Actor
    {
        public string name;
        public string guid;
        public Color color = Color.white;
        public Color secondaryColor = Color.white;
        public Sprite portraitSprite;
        public List<ActorPortrait> portraits = new List<ActorPortrait>();

        public Sprite GetPortraitByMood(MoodType mood)
        {
            foreach (var p in portraits)
                if (p.mood == mood) return p.sprite;
            return null;
        }

        public static List<Actor> GetAll()
        {
            return OutspokenManager.project != null ? OutspokenManager.project.actors : new List<Actor>();
        }

        public static Actor ByGuid(string guid)
        {
            return GetAll().Find(a => a.guid == guid);
        }

        public static Actor ByName(string name)
        {
            return GetAll().Find(a => a.name == name);
        }
    }
}

namespace DG.Outspoken.Core { internal static class OutspokenCoreNamespace { } }
namespace DG.Outspoken.Interface { internal static class OutspokenInterfaceNamespace { } }
namespace DG.Outspoken.Examples { internal static class OutspokenExamplesNamespace { } }
