/*
 * Waits, starts MyIAPManager, waits again until it reports initialized, then wires the buy and
 * show buttons. Each frame it enables both buttons only while MyIAPManager.Free is true.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class TestIAP : MonoBehaviour
{
    [SerializeField] private Button buyButton;
    [SerializeField] private Button showButton;

    async void Start()
    {
        await Task.Delay(5000);
        MyIAPManager.Initialize();

        await Task.Delay(5000);
        await Awaiters.Until(() => MyIAPManager.Initialized);

        // Listeners are added only after initialization, so clicks before then do nothing.
        buyButton.onClick.AddListener(Buy);
        showButton.onClick.AddListener(ShowProducts);
    }

    void Update()
    {
        bool b = MyIAPManager.Free;
        buyButton.interactable = b;
        showButton.interactable = b;
    }

    void Buy()
    {
        MyIAPManager.BuySubscription(MyIAPManager.BuyType.Week);
    }

    void ShowProducts()
    {
        MyIAPManager.LogAllProducts();
    }


}
