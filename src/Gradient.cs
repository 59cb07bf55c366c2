/*
 * Recolours UI mesh vertices with a vertical gradient. A first pass finds the lowest and highest
 * vertex y. A second pass blends each vertex colour from bottomColor to topColor by its height
 * within that range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseVertexEffect {
    [SerializeField] private Color32 topColor = Color.white;
    [SerializeField] private Color32 bottomColor = Color.black;

    public override void ModifyVertices(List<UIVertex> vertexList) {
        if (!IsActive() || vertexList.Count == 0)
        {
            return;
        }

        int count = vertexList.Count;
        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;

        //Find the top and bottom of the vertices to use as a reference
        for (int i = 1; i < count; i++) {
            float y = vertexList[i].position.y;
            if (y > topY) {
                topY = y;
            }
            else if (y < bottomY) {
                bottomY = y;
            }
        }

        float uiElementHeight = topY - bottomY;

        //Go through the vertices and apply the gradient
        for (int i = 0; i < count; i++) {
            UIVertex uiVertex = vertexList[i];
            // Example: a vertex at y=5, with bottom 0 and top 10, gets t=0.5, an even mix of both
            // colours. The lowest vertex gets pure bottomColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }
}
