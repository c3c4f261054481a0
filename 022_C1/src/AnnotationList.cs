/// <summary>
/// Annotation list tied to one writer; UpdateIndices sets each annotation's page index from the
/// writer's pages (-1 when the page is absent) and then has the annotation write its body.
/// </summary>
internal class AnnotationList : System.Collections.Generic.List<Annotation>
{
  private PdfWriter writer;

  internal AnnotationList(PdfWriter writer) => this.writer = writer;

  internal void UpdateIndices()
  {
    foreach (Annotation annotation in this)
    {
      if (this.writer.Pages.Contains(annotation.Page))
        annotation.PageIndex = this.writer.Pages.IndexOf(annotation.Page);
      else
        annotation.PageIndex = -1;
      annotation.WriteBody(this.writer);
    }
  }
}
