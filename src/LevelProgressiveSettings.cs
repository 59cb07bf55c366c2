/*
 * Turns a level number into generation parameters through RangeNormaliser mappings: a chunk
 * distance, a starting points budget and points per chunk. The distance is drawn between a minimum
 * curve and a maximum curve with the seeded generator.
 */
using UnityEngine;

public class LevelProgressiveSettings : MonoBehaviour
{
    [SerializeField] private RangeNormaliser m_levelToDistanceMax;
    [SerializeField] private RangeNormaliser m_levelToDistanceMin;
    [SerializeField] private RangeNormaliser m_levelToStartingPoints;
    [SerializeField] private RangeNormaliser m_levelToPointsPerChunk;

    //-------------------------------------------------------------------------
    public float GetDistance(int level,MTRandom genny)
    {
        float min =  m_levelToDistanceMin.GetOutput(level);
        float max =  m_levelToDistanceMax.GetOutput(level);

        // Interpolates between the two curve outputs. Example: min 100, max 150 and a draw of 0.4
        // give 120.
        return min + ((max - min) * genny.value());
    }

    //-------------------------------------------------------------------------
    public float GetStartingPoints(int level)
    {
        return m_levelToStartingPoints.GetOutput(level);
    }

    //-------------------------------------------------------------------------
    public float GetPointsPerChunk(int level)
    {
        return m_levelToPointsPerChunk.GetOutput(level);
    }
}
