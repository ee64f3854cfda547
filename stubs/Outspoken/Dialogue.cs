// Stand-in for Demigiant's Outspoken (DG.Outspoken): a dialogue of statement and choice nodes, run node by node.
// A dialogue is a Resources .asset: {"m_Script": "Dialogue", "title", "projectPath", "localVars": {"ids", "values"}, "nodes": [...]};
// a node: {"id" (1..; the first listed starts), "type": "Statement"|"Choice", "actor" (name), "text": [one per project language],
// "set": actions run when reached, "branches": [{"cond", "next"}] (first true wins), "next" (0 = end),
// "options": [{"text", "cond" (shown if true), "set" (run when picked), "next"}]}. Texts show "{Var}" as the variable's value.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Outspoken
{
    public enum DialogueNodeType
    {
        Statement,
        Choice
    }

    public class NodeContentInfo
    {
        public string parsedText;
    }

    [Serializable]
    public class NodeLink
    {
        public string cond;
        public int next;
    }

    [Serializable]
    public class ChoiceOption
    {
        public List<string> text = new List<string>();
        public string cond;
        public string set;
        public int next;
    }

    [Serializable]
    public class DialogueNode
    {
        public int id;
        public DialogueNodeType type;
        public string actor;
        public List<string> text = new List<string>();
        public string set;
        public List<NodeLink> branches = new List<NodeLink>();
        public int next;
        public List<ChoiceOption> options = new List<ChoiceOption>();

        internal Dialogue dialogue;
        internal List<ChoiceOption> shownOptions = new List<ChoiceOption>();

        public string actorGuid
        {
            get { var a = GetActor(); return a != null ? a.guid : null; }
        }

        public Actor GetActor()
        {
            return Actor.ByName(actor);
        }

        // the node the flow reaches after this statement, with the variables as they are now (null: the end)
        public DialogueNode GetNextContentNode()
        {
            if (type == DialogueNodeType.Choice) return null;
            foreach (var link in branches)
                if (OutspokenVars.Test(dialogue, link.cond)) return dialogue.NodeById(link.next);
            return dialogue.NodeById(next);
        }
    }

    [Serializable]
    public class LocalVars
    {
        public List<string> ids = new List<string>();
        public List<string> values = new List<string>();
        internal List<string> current;

        public object GetValue(string id)
        {
            int i = ids.IndexOf(id);
            if (i < 0) return null;
            return current != null ? current[i] : values[i];
        }
    }

    public class Dialogue : ScriptableObject
    {
        public string title;
        public string projectPath;
        public LocalVars localVars = new LocalVars();
        public List<DialogueNode> nodes = new List<DialogueNode>();

        public event Action<DialogueNode, List<NodeContentInfo>> OnNodeReached;
        public event Action<Dialogue> OnEnd;

        public DialogueNode currentNode { get; private set; }
        public bool isRunning { get; private set; }

        public void Start()
        {
            localVars.current = new List<string>(localVars.values);
            while (localVars.current.Count < localVars.ids.Count) localVars.current.Add("");
            foreach (var n in nodes) n.dialogue = this;
            isRunning = true;
            GoTo(nodes.Count > 0 ? nodes[0] : null);
        }

        // goes on from a statement node
        public void Next()
        {
            if (!isRunning || currentNode.type != DialogueNodeType.Statement) return;
            GoTo(currentNode.GetNextContentNode());
        }

        // picks one of the options shown by the current choice node
        public void Choose(int index)
        {
            if (!isRunning || currentNode.type != DialogueNodeType.Choice) return;
            var option = currentNode.shownOptions[index];
            OutspokenVars.Run(this, option.set);
            GoTo(NodeById(option.next));
        }

        internal DialogueNode NodeById(int id)
        {
            if (id == 0) return null;
            var node = nodes.Find(n => n.id == id);
            if (node == null) throw new Exception("Dialogue " + name + ": no node " + id);
            return node;
        }

        private void GoTo(DialogueNode node)
        {
            currentNode = node;
            if (node == null)
            {
                isRunning = false;
                OnEnd?.Invoke(this);
                return;
            }
            OutspokenVars.Run(this, node.set);
            var contents = new List<NodeContentInfo>();
            if (node.type == DialogueNodeType.Statement)
            {
                contents.Add(new NodeContentInfo { parsedText = OutspokenVars.Parse(this, OutspokenManager.Localized(node.text)) });
            }
            else
            {
                node.shownOptions = node.options.FindAll(o => OutspokenVars.Test(this, o.cond));
                foreach (var o in node.shownOptions)
                    contents.Add(new NodeContentInfo { parsedText = OutspokenVars.Parse(this, OutspokenManager.Localized(o.text)) });
            }
            OnNodeReached?.Invoke(node, contents);
        }
    }
}
