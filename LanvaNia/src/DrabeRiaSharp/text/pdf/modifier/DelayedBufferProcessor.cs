/*
 * Declares a callback that takes a content operator and its operands and returns a list of
 * objects.
 */
using System.Collections.Generic;

namespace DrabeRiaSharp.text.pdf.modifier
{
    public delegate List<PdfObject> PdfContentOperatorHandler(PdfLiteral oper,List<PdfObject> operands);
}
