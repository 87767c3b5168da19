/*
 * Keeps a page index clamped to 0 through numPages - 1, so with 3 pages NextPage from page 2 stays
 * at 2.
 */
using UnityEngine;

public class StorePager : MonoBehaviour
{
    private int currentPage = 0;
    public int numPages = 3;
    public float pageOffset = 500;

    private void NextPage()
    {
        currentPage = currentPage + 1;
        if (currentPage >= numPages)
        {
            currentPage = numPages - 1;
        }
    }

    private void PreviousPage()
    {
        currentPage = currentPage - 1;
        if (currentPage <= 0)
        {
            currentPage = 0;
        }
    }
}
