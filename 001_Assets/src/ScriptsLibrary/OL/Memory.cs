/*
 * Keeps a decaying weight per id in the parallel Ids and Weights lists. Remember scales every
 * weight by 1 − Forgetting and then adds 1 to the id. Recall reads the weight, or 0 for an unknown
 * id. With Forgetting 0.5, remembering A, B, A leaves A at 1.25 and B at 0.5.
 */
using System;
using System.Collections.Generic;

namespace OL
{
    /// Weighted recollection of ids: each Remember fades the older ones by Forgetting.
    [Serializable]
    public class Memory
    {
        public float Forgetting;
        public List<string> Ids = new List<string>();
        public List<float> Weights = new List<float>();

        public Memory()
        {
        }

        public Memory(float forgetting)
        {
            Forgetting = forgetting;
        }

        public void Remember(string id)
        {
            for (int i = 0; i < Weights.Count; i++) Weights[i] *= 1f - Forgetting;
            int at = Ids.IndexOf(id);
            if (at < 0)
            {
                Ids.Add(id);
                Weights.Add(1f);
            }
            else Weights[at] += 1f;
        }

        public float Recall(string id)
        {
            int at = Ids.IndexOf(id);
            return at < 0 ? 0f : Weights[at];
        }
    }
}
