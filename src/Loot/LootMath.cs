using UnityEngine;
using System;

namespace Loot
{
    /// <summary>
    /// Static-only helper; the private constructor blocks instances, and sealed blocks subclasses.
    /// </summary>
    public sealed class LootMath 
    {
        //Limitamos usos de la clase para que nadie pueda crear instancias de ella.
        private LootMath() {}

        // Seeds each draw, so draws within one clock tick still roll independently.
        private static readonly System.Random seedSource = new System.Random();
        
        public static int GetDropRate(params float[] rate)
        {
            return GetDropRate(1, rate);
        }
        
        /// <summary>
        /// Metodo que recorre la lista de pesos 
        /// y retorna el indice de la lista de los items.
        /// </summary>
        /// <param name='rate'>
        /// Pesos.
        /// </param>
        public static int GetDropRate(int multiplier, params float[] rate)
        {

            //Backupeamos la semilla actual.
            UnityEngine.Random.State AuxRandomState = UnityEngine.Random.state;

            // Reseeds for each draw. The saved state is put back before every
            // return, so other users of UnityEngine.Random keep their sequence.
            UnityEngine.Random.InitState(seedSource.Next());
            
            int arrayLength = rate.Length;
            
            //COntrol containnment, si tengo un item solo lo retorno.
            if (arrayLength <= 1)
            {
                UnityEngine.Random.state = AuxRandomState;
                // Zero or one weight always gives index 0, even for an empty array.
                return 0;   
            }
            
            int index = -1;
            float sum = 0;
            float weightLimitTemp = 0;
            
            //En este for acumulamos todas las weight.
            for (int i = 0; i < arrayLength; i++) 
            {

                // Scales the caller's array in place, so a reused weights array keeps the
                // multiplied values.
                rate[i] *= multiplier;
                sum += rate[i];
            }

            // Example: weights {1, 3} give a sum of 4. A roll of 2.5 passes 1 and stops at 4, so
            // index 1 is returned.
            weightLimitTemp += UnityEngine.Random.Range(0f, sum);
            sum = 0;

            //Recorremos los items dentro del loot.
            for (int i = 0; i < arrayLength; i++) 
            {
                
                //Verificamos si lo recorrido supera el limit seleccionado.
                sum += rate[i];
                if (weightLimitTemp <= sum)
                {
                    index = i;
                    break;
                }
            }

            //Restauramos la semilla previa
            UnityEngine.Random.state = AuxRandomState;

            // Stays -1 only when no running sum reaches the roll.
            return index;
        }
    }
}
