/*
 * Validates an 11-character NIT by weighting its first nine digits and comparing the derived check
 * digit with the last digit.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models.Validaciones
{
    public class NitValidator : ValidationAttribute
    {
        /// <summary>
        /// Non-digit characters are skipped but keep their slot at zero, and the digit at index 10
        /// lands in arrPesos[9] and ends the loop. For "800123456-5", the weighted sum is 545, 545
        /// % 11 is 6, and 11 - 6 gives 5, which matches the final 5, so the NIT passes.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var nit = Convert.ToString(value);
            if (nit == null)
                throw new ArgumentNullException("nit");

            if (nit.Length != 11) return new ValidationResult(validationContext.DisplayName + " Longitud del Nit en incorrecta.");

            var arrPesos = new byte[10];

            for (var i=0;i < nit.Length;i++)
            {
                if (Char.IsDigit(nit[i]))
                {
                    if (i <= 9)
                        arrPesos[i] = byte.Parse(nit[i].ToString());
                    else
                    {
                        arrPesos[i - 1] = byte.Parse(nit[i].ToString());
                        break;
                    }
                }
            }

            var iSuma = (41 * arrPesos[0]) + (37 * arrPesos[1]) + (29 * arrPesos[2]) + (23 * arrPesos[3]) + (19 * arrPesos[4]) + (17 * arrPesos[5]) +
                        (13 * arrPesos[6]) + (7 * arrPesos[7]) + (3 * arrPesos[8]);
            iSuma %= 11;

            // Remainders 0 and 1 are kept as they are.
            if (iSuma >= 2) iSuma = 11 - iSuma;

            if (iSuma == arrPesos[9])
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(validationContext.DisplayName + " El NIT ingresado no es valido.");
        }
    }
}
