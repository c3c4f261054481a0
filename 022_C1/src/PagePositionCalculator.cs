using C1.C1Preview;

/// <summary>
/// 문서를 해석한 후 현재 페이지 영역에 이어지는 페이지 영역을 찾습니다.
/// </summary>
class PagePositionCalculator : DirectionalLayoutStep
{
	#region ctor
	/// <summary>
	/// 인스턴스를 생성합니다.
	/// </summary>
	/// <param name="direction">페이지를 배치할 방향</param>
	/// <param name="layout">페이지 레이아웃</param>
	public PagePositionCalculator(PageDirectionEnum direction, C1.C1Preview.PageLayout layout)
		: base(direction, layout)
	{
	}
	#endregion

	#region 공개 메서드
	/// <summary>
	/// 현재 페이지 위치 정보에 근거하여 다음 페이지 영역을 반환합니다.
	/// </summary>
	/// <param name="body">페이지들이 포함된 문서 본문</param>
	/// <param name="current">페이지가 존재하는 현재의 페이지 영역</param>
	/// <param name="next">다음 페이지가 존재하는 페이지 영역</param>
	public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase next)
	{
		// Caching 및 각 페이지의 ResolvedPage를 보장하기 위하여 호출함
		body.Document.Resolve(PageLayout, null);
		C1Page resolved;
		// Resolve runs first so the page to cache exists. A null current passes a null page.
		body.CacheResolvedPage(Direction, current == null ? null : current.Page, out resolved);

		// When the document reports IsPanded, no next area is returned.
		if (body.Document.IsPanded)
		{
			next = null;
			return;
		}

		// The next area is the first body area of the resolved page.
		next = resolved.ResolvedPage.Body[0];
	}
	#endregion
}
