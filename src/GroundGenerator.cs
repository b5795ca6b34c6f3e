/*
 * Builds block ground at start by creating one block at each integer grid point under the
 * container. It makes a base layer of the given height, then a second layer of the same height
 * stacked on top.
 */
using UnityEngine;

public class GroundGenerator : MonoBehaviour
{
    public GameObject block;
    public int width;
    public int length;
    public int height;
    public GameObject container;

    void Start()
    {
        CreateGround();
    }

    void Update()
    {
        
    }

    void CreateGround()
    {
        // x here runs from -(width/2) up to width-1, so width 4 gives x from -2 to 3. The upper
        // layer below stops x at width/2-1 instead; z runs to length-1 in both layers.
        for (int x = -(width/2); x < width; x++)
        {
            for (int z = -(length/2); z < length; z++)
            {
                for (int y = 0; y < height; y++)
                {
                    Instantiate(block, new Vector3(x, y, z), Quaternion.identity, container.transform);
                }
            }
        }

        for (int x = -(width / 2); x < width / 2; x++)
        {
            for (int z = -(length / 2); z < length; z++)
            {
                for (int y = height; y < height * 2; y++)
                {
                    Instantiate(block, new Vector3(x, y, z), Quaternion.identity, container.transform);
                }
            }
        }
    }
}
