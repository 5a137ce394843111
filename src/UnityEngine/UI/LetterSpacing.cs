/*
 * UI mesh effect that widens or narrows the gaps between characters of a Text component. When the
 * mesh is rebuilt, it takes the vertex stream and moves each character's six vertices right by the
 * character's index in its line times the spacing. Each line is then shifted back by a share of
 * its total added width, chosen by left, centre or right alignment, and the stream is written
 * back.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {
        #region Variables
        [SerializeField]
        private float m_spacing = 0;
        #endregion
        protected LetterSpacing()
        {
        }
        #region Properties
        public float spacing
        {
            get { return m_spacing; }
            set
            {
                if (m_spacing == value)
                { return; }
                m_spacing = value;
                // Marking the vertices dirty makes the graphic rebuild and call ModifyMesh again
                // with the new value.
                if (graphic != null) { graphic.SetVerticesDirty(); }
            }
        }
        #endregion
        #region Methods
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            { return; }

            List<UIVertex> verts = new List<UIVertex>();
            // The triangle stream holds six vertices per character quad, which is the layout
            // ModifyVertices indexes into.
            vh.GetUIVertexStream(verts);
            ModifyVertices(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
            { return; }
            Text t = GetComponent<Text>();
            if (t == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }
            string[] lines = t.text.Split('\n');
            Vector3 pos;
            // Spacing is a percentage of font size, e.g. 10 at size 20 gives 2 units per
            // character.
            float letterSpacing = (spacing / 100) * t.fontSize;
            float alignmentFactor;
            switch (t.alignment) {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0.0f; break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f; break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1f; break;
                default:
                    alignmentFactor = 0f; break;
            };

            int textOn = 0;
            for(int i = 0; i < lines.Length;i++)
            {
                string line = lines[i];
                int characterCount = line.Length;
                // Total added width times the alignment share, e.g. 5 centred characters at 2
                // units: 4 × 2 × 0.5 = 4, so the characters move from −4 to +4 and the line stays
                // centred.
                float alignmentModifier = ((characterCount - 1) * letterSpacing) * alignmentFactor;
                for (int textCharIndex = 0; textCharIndex < line.Length;) {
                    int index = textOn * 6;
                    int index2 = textOn * 6 + 1;
                    int index3 = textOn * 6 + 2;
                    int index4 = textOn * 6 + 3;
                    int index5 = textOn * 6 + 4;
                    int index6 = textOn * 6 + 5;

                    // Stops as soon as the stream holds fewer quads than the text has characters,
                    // leaving the rest unshifted.
                    if (index6 > verts.Count - 1) { return; }  

                    UIVertex vert1 = verts[index];
                    UIVertex vert2 = verts[index2];
                    UIVertex vert3 = verts[index3];
                    UIVertex vert4 = verts[index4];
                    UIVertex vert5 = verts[index5];
                    UIVertex vert6 = verts[index6];

                    pos = Vector3.right * ((letterSpacing * textCharIndex) - alignmentModifier);
                    vert1.position += pos;
                    vert2.position += pos;
                    vert3.position += pos;
                    vert4.position += pos;
                    vert5.position += pos;
                    vert6.position += pos;

                    verts[index] = vert1;
                    verts[index2] = vert2;
                    verts[index3] = vert3;
                    verts[index4] = vert4;
                    verts[index5] = vert5;
                    verts[index6] = vert6;

                    textOn++;
                    textCharIndex++;
                }
                // Skips one more quad per line, as the code counts a quad for each line break.
                textOn++;
            }
        }
        #endregion
    }
}
