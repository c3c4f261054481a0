/*
 * Loads a PDF number tree into an int-keyed map of page objects and answers nearest-key lookups.
 * LoadFromDictionary walks the tree with NumberTreeReader, whose callback LoadContext.StoreEntry
 * converts each value and stores it under its key. NameTreeReader walks name trees the same way,
 * with string keys.
 */
using System;
internal class NumberTreeIndex: ResourceNode{internal void LoadFromDictionary(DocumentContext document,IPageContent content){LoadContext context=new LoadContext();context.Document=document;context.Owner=this;DocumentContext.ao?.f(GetType(),content);
Entries.a();global::NumberTreeReader<PageObject>.WalkNumberTree(content,new NumberTreeReader<PageObject>.NumberEntryHandler(context.StoreEntry));Entries.b();
if(!content.Margins.a()){context.Document.au.n(content.Margins,this);}dl(context.Document);DocumentContext.ao?.i();}
/// <summary>
/// The scan relies on Entries enumerating keys in ascending order: with keys 0, 5 and 10, key 7
/// returns the value at 5, key 5 returns its own value, and key -1 returns null.
/// </summary>
public PageObject FindNearestEntry(int key){PageObject nearest=null;
foreach(global::System.Collections.Generic.KeyValuePair<int,PageObject>entry in Entries){
if(entry.Key==key){return entry.Value;}
if(entry.Key>key){break;}
nearest=entry.Value;}
return nearest;}
public void ClearEntries(){Entries.a();
Entries.Clear();
Entries.b();}
public readonly SortedEntryMap<int,PageObject>Entries=new SortedEntryMap<int,PageObject>();
private sealed class LoadContext{public DocumentContext Document;
public NumberTreeIndex Owner;
internal void StoreEntry(int key,IPageLayout layout,int index){PageObject page=LayoutHelper.a<PageObject,PageObject,IPageContent>(layout,Document,index,PageObject.PageFactory.a);
// A value that does not convert to a page leaves no entry for its key.
if(page!=null){Owner.Entries[key]=page;}}}}
internal static class NameTreeReader<T>{
public static void WalkNameTree(IPageContent node,NameTreeReader<T>.NameEntryHandler handler){NameTreeReader<T>.WalkNameTree(node,handler,new global::System.Collections.Generic.HashSet<object>());}
/// <summary>
/// The visited set holds both nodes and kid references, so a cycle or shared subtree is walked only
/// once.
/// </summary>
private static void WalkNameTree(IPageContent node,NameTreeReader<T>.NameEntryHandler handler,global::System.Collections.Generic.HashSet<object>visited){if(!visited.Add(node)){return;}
PdfIndirectRef[]kids;
// A node with Kids is treated as intermediate: the return below skips any Names array it also has.
if(PdfObjectUtils.bv(node,"Kids",out kids,true)){
foreach(PdfIndirectRef kid in kids){
if(!visited.Add(kid)){continue;}
IPageContent child;
if(kid.f(out child)){NameTreeReader<T>.WalkNameTree(child.Body,handler,visited);}}
return;}
IPageLayout names;
if(PdfObjectUtils.bc(node,"Names",out names)){
// The array holds alternating name and value items, so the value for the name at i sits at i+1.
for(int i=0;i<names.Header.Count;i+=2){
string name=LayoutHelper.ak(names,i,null);
if(!string.IsNullOrEmpty(name)){handler.Invoke(name,names,i+1);}}}}
public delegate void NameEntryHandler(string name,IPageLayout array,int index);}
internal static class NumberTreeReader<T>{
public static void WalkNumberTree(IPageContent node,NumberTreeReader<T>.NumberEntryHandler handler){NumberTreeReader<T>.WalkNumberTree(node,handler,new global::System.Collections.Generic.HashSet<object>());}
private static void WalkNumberTree(IPageContent node,NumberTreeReader<T>.NumberEntryHandler handler,global::System.Collections.Generic.HashSet<object>visited){if(!visited.Add(node)){return;}
PdfIndirectRef[]kids;
if(PdfObjectUtils.bv(node,"Kids",out kids,true)){
foreach(PdfIndirectRef kid in kids){
if(!visited.Add(kid)){continue;}
IPageContent child;
if(kid.f(out child)){NumberTreeReader<T>.WalkNumberTree(child.Body,handler,visited);}}
return;}
IPageLayout nums;
if(PdfObjectUtils.bc(node,"Nums",out nums)){
for(int i=0;i<nums.Header.Count;i+=2){
int number;
// A trailing key without a value is skipped: with 5 items, i=4 fails the i+1<5 check.
if(LayoutHelper.h(nums,i,out number,true)&&i+1<nums.Header.Count){handler.Invoke(number,nums,i+1);}}}}
public delegate void NumberEntryHandler(int key,IPageLayout array,int index);}
