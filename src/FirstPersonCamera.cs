/*
 * Keeps the camera at the eye point each LateUpdate and turns it with the mouse: horizontal
 * movement yaws the player body, and vertical movement builds a clamped pitch that the camera
 * pairs with the body's yaw.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FirstPersonCamera : MonoBehaviour
{
    [Header("Cibles")]
    [SerializeField] private Transform corpsJoueur; 
    [SerializeField] private Transform positionYeux; 

    [Header("Paramètres de la Souris")]
    [SerializeField] private float sensibiliteX = 0.5f; 
    [SerializeField] private float sensibiliteY = 0.5f; 
    [SerializeField] private float limiteHaute = 85f;   
    [SerializeField] private float limiteBasse = -85f;  

    private float rotationX; 

    void LateUpdate()
    {
        if (corpsJoueur == null || positionYeux == null) return;

        transform.position = positionYeux.position;

        if (Mouse.current != null)
        {
            float mouseX = Mouse.current.delta.x.ReadValue() * sensibiliteX;
            float mouseY = Mouse.current.delta.y.ReadValue() * sensibiliteY;

            corpsJoueur.Rotate(Vector3.up * mouseX);

            rotationX -= mouseY;
            // Moving the mouse 10 units up with sensitivity 0.5 lowers the pitch by 5 degrees,
            // tilting the view upward, always kept between limiteBasse and limiteHaute.
            rotationX = Mathf.Clamp(rotationX, limiteBasse, limiteHaute);
        
            transform.rotation = Quaternion.Euler(rotationX, corpsJoueur.eulerAngles.y, 0f);
        }
    }
}
